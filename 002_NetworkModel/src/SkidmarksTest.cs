/*
 * Test harness: left and right mouse releases raycast into the scene and add a skidmark point at
 * the hit for one of two registered wheels. Each wheel's first point, and any point after a
 * release with LeftAlt held, passes restart as true.
 */
using UnityEngine;

public class SkidmarksTest : MonoBehaviour
{
	private int _wheelId;

	private int _wheelId1;

	private bool _restart = true;

	private bool _restart1 = true;

	private void Start()
	{
		_wheelId = SkidmarksManager.Instance.RegisterWheel();
		_wheelId1 = SkidmarksManager.Instance.RegisterWheel();
	}

	private void Update()
	{
		if (Input.GetMouseButtonUp(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out var hitInfo))
			{
				SkidmarksManager.Instance.Add(_wheelId, hitInfo.point, hitInfo.normal, 1f, 0.2f, _restart);
				_restart = false;
			}
			if (Joystick.GetKey(KeyCode.LeftAlt))
			{
				_restart = true;
			}
		}
		if (Input.GetMouseButtonUp(1))
		{
			Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray2, out var hitInfo2))
			{
				SkidmarksManager.Instance.Add(_wheelId1, hitInfo2.point, hitInfo2.normal, 1f, 0.2f, _restart1);
				_restart1 = false;
			}
			if (Joystick.GetKey(KeyCode.LeftAlt))
			{
				_restart1 = true;
			}
		}
	}
}
