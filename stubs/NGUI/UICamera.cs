// Stand-in for the NGUI toolkit: UICamera — sends the UI events (OnPress, OnClick, OnDrag, OnSelect) to the
// objects under the mouse, found by ray casts through the UI cameras, and holds the current event state.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme { Mouse, Controller }

	/// <summary>State of one pointer (the mouse).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
	}

	/// <summary>Drags shorter than this (pixels) still count as clicks.</summary>
	const float ClickThreshold = 10f;

	static readonly List<UICamera> list = new List<UICamera>();
	static readonly MouseOrTouch mMouse = new MouseOrTouch();
	static GameObject mSelected;
	static int mLastFrame = -1;

	public static ControlScheme currentScheme = ControlScheme.Mouse;
	public static MouseOrTouch currentTouch = mMouse;
	public static RaycastHit lastHit;
	public static Camera currentCamera;
	/// <summary>Gets the events that hit no UI object.</summary>
	public static GameObject fallThrough;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	/// <summary>Sends the message to the object if it is active.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	/// <summary>The UI object under the screen point, through the deepest camera first.</summary>
	static GameObject Raycast(Vector3 screenPos)
	{
		UICamera best = null;
		GameObject hitGo = null;
		foreach (UICamera uc in list)
		{
			Camera cam = uc.cachedCamera;
			if (cam == null || !cam.enabled) continue;
			if (best != null && best.cachedCamera.depth >= cam.depth) continue;
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask))
			{
				best = uc;
				hitGo = hit.collider.gameObject;
				lastHit = hit;
				currentCamera = cam;
			}
		}
		return hitGo;
	}

	void Update()
	{
		// Input is processed once a frame, whichever UI camera comes first.
		if (mLastFrame == Time.frameCount) return;
		mLastFrame = Time.frameCount;

		bool down = Input.GetMouseButtonDown(0), held = Input.GetMouseButton(0), up = Input.GetMouseButtonUp(0);
		Vector2 pos = Input.mousePosition;
		MouseOrTouch t = mMouse;
		t.lastPos = t.pos;
		t.pos = pos;
		t.delta = t.pos - t.lastPos;
		if (!down && !held && !up) return;

		currentTouch = t;
		currentScheme = ControlScheme.Mouse;
		t.current = Raycast(pos) ?? fallThrough;

		if (down)
		{
			t.pressed = t.current;
			t.totalDelta = Vector2.zero;
			Notify(t.pressed, "OnPress", true);
			selectedObject = t.pressed;
		}
		else if (held && t.pressed != null && t.delta != Vector2.zero)
		{
			t.totalDelta += t.delta;
			Notify(t.pressed, "OnDrag", t.delta);
		}
		if (up && t.pressed != null)
		{
			GameObject pressed = t.pressed;
			t.pressed = null;
			Notify(pressed, "OnPress", false);
			if (pressed == t.current && t.totalDelta.magnitude < ClickThreshold) Notify(pressed, "OnClick", null);
		}
	}
}
