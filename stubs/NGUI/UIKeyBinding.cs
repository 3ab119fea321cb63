// Stand-in for the NGUI toolkit: UIKeyBinding — a key that presses and clicks the object it sits on.
using UnityEngine;

public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode == KeyCode.None) return;
		if (Input.GetKeyDown(keyCode)) UICamera.Notify(gameObject, "OnPress", true);
		if (Input.GetKeyUp(keyCode))
		{
			UICamera.Notify(gameObject, "OnPress", false);
			UICamera.Notify(gameObject, "OnClick", null);
		}
	}
}
