/*
 * Each frame fills the GUIText with the integer codes from 330 to 349 of the keys held down,
 * separated by spaces.
 */
using UnityEngine;

public class InputScanner : MonoBehaviour
{
    public GUIText text;

	void Update ()
    {
        if (text == null)
        {
            return;
        }

        text.text = string.Empty;

        for (int i = 330; i <= 349; i++)
        {
            if (Input.GetKey((KeyCode)i))
            {
                text.text += i.ToString() + "   ";
            }
        }
    }
}
