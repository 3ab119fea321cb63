/*
 * Button shown only while the player is on a temporary login, checked on each enable; clicking it
 * opens the create-account flow.
 */
using UnityEngine;

public class SaveProgressButton : MonoBehaviour
{
	[SerializeField]
	private UIButton btn;

	private void Start()
	{
		btn.AddOnClick(new EventDelegate(onSaveBtnClick));
	}

	private void onSaveBtnClick()
	{
		GSOptionsScreen.ShowCreateAccount();
	}

	private void OnEnable()
	{
		Repaint();
	}

	private void Repaint()
	{
		btn.SetActiveSafe(JcConnectionHelper.JcLogin.IsTempLogin());
	}
}
