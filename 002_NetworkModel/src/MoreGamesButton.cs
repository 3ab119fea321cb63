/*
 * Opens a fixed external page when this object receives OnClick.
 */
using UnityEngine;


public class MoreGamesButton : MonoBehaviour 
{
	void OnClick()
	{
		Application.OpenURL("https://links.example/more-games");
    }
}
