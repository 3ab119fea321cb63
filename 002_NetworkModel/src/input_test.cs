/*
 * Debug display refreshed every frame. It shows connected joystick names, the axis named by each
 * axis label's object, one touch per touch label, and every held KeyCode joined by " + ".
 */
using System.Linq;
using UnityEngine;

public class input_test : MonoBehaviour
{
	public UILabel connectedDevices;

	public UILabel[] axes;

	public UILabel[] touches;

	public UILabel key;

	private void Update()
	{
		connectedDevices.text = connectedDevices.gameObject.name + ": " + string.Join(", ", Input.GetJoystickNames());
		foreach (UILabel label in axes)
		{
			string name = label.gameObject.name;
			// Truncates toward zero to one decimal: 0.37 gives 0.3 and -0.37 gives -0.3.
			float value = (float)(int)(Input.GetAxis(name) * 10f) * 0.1f;
			label.text = name + ": " + value;
		}
		for (int j = 0; j < touches.Length; j++)
		{
			// Labels beyond the current touch count show 0.
			if (Input.touches.Length <= j)
			{
				touches[j].text = touches[j].gameObject.name + ": 0";
			}
			else
			{
				Touch touch = Input.touches[j];
				touches[j].text = touches[j].gameObject.name + ": " + $"xy= {touch.position.x} ; {touch.position.y} rxy= {touch.rawPosition.x} ; {touch.rawPosition.y} p= {touch.pressure} f={touch.fingerId}";
			}
		}
		string pressedKeys = string.Empty;
		string[] names = System.Enum.GetNames(typeof(KeyCode));
		foreach (string keyName in names)
		{
			if (Input.GetKey((KeyCode)System.Enum.Parse(typeof(KeyCode), keyName)))
			{
				pressedKeys = pressedKeys + ((pressedKeys.Length > 0) ? " + " : string.Empty) + keyName;
			}
		}
		key.text = pressedKeys;
	}
}
