/*
 * Keeps a static registry of enabled, visible navigation components and moves the UICamera
 * selection between them on arrow and Tab keys. A component joins the registry one frame after it
 * is enabled, and a component flagged startsSelected selects itself one frame after its check. A
 * direction first uses its explicit link if that link is active and accepts collider input.
 * Otherwise, unless the constraint blocks that axis, it follows the link's own chain in the same
 * direction or, with autoFindNeighbor, scores registered neighbors by distance. Selecting a target
 * passes the startsSelected flag to it, updates toggles and calls any UICenterOnClick on it.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Key Navigation")]
public class UIKeyNavigation : MonoBehaviour
{
	public enum Constraint
	{
		None,
		Vertical,
		Horizontal,
		Explicit
	}

	public Constraint constraint;

	public UIKeyNavigation onUp;

	public UIKeyNavigation onDown;

	public UIKeyNavigation onLeft;

	public UIKeyNavigation onRight;

	public GameObject onClick;

	public bool startsSelected;

	public bool autoDeselectToggle;

	public bool autoFindNeighbor;

	public bool checkVisibility = true;

	public bool autoSelectToggle = true;

	private BoxCollider _collider;

	/// <summary>
	/// Holds components that passed the visibility check in WaitAndEnable; OnDisable removes them.
	/// Neighbor search and UpdateSelection only see these.
	/// </summary>
	public static BetterList<UIKeyNavigation> list = new BetterList<UIKeyNavigation>();

	/// <summary>
	/// Clears the selection, then lets each registered component re-run its check; only the one
	/// still flagged startsSelected reselects, a frame later.
	/// </summary>
	public static void UpdateSelection()
	{
		UICamera.selectedObject = null;
		foreach (UIKeyNavigation item in list)
		{
			item.CheckSelection();
		}
	}

	/// <summary>
	/// A null key returns before anything is cleared. Otherwise key becomes the only flagged
	/// component, and selection follows only if key is enabled.
	/// </summary>
	public static void SelectKeyNavigation(UIKeyNavigation key)
	{
		if (key == null)
		{
			return;
		}
		UICamera.selectedObject = null;
		foreach (UIKeyNavigation item in list)
		{
			item.startsSelected = false;
		}
		key.startsSelected = true;
		if (key.enabled)
		{
			key.CheckSelection();
		}
	}

	private void Start()
	{
		_collider = GetComponent<BoxCollider>();
	}

	private void OnEnable()
	{
		StartCoroutine(WaitAndEnable());
	}

	private IEnumerator WaitAndEnable()
	{
		yield return null;
		// An invisible widget stays out of the registry until it is enabled again.
		if (checkVisibility && !NGUITools.IsVisibleWidget(gameObject))
		{
			yield break;
		}
		list.Add(this);
		CheckSelection();
	}

	/// <summary>
	/// Only schedules selection; WaitOneFrameAndSelect performs it on the next frame.
	/// </summary>
	private void CheckSelection()
	{
		if (!checkVisibility || NGUITools.IsVisibleWidget(base.gameObject))
		{
			if (startsSelected)
			{
				StartCoroutine(WaitOneFrameAndSelect());
			}
		}
	}

	private IEnumerator WaitOneFrameAndSelect()
	{
		yield return null;
		UICamera.currentScheme = UICamera.ControlScheme.Controller;
		SelectGO(this);
	}

	private void OnDisable()
	{
		list.Remove(this);
	}

	private UIKeyNavigation GetLeft()
	{
		// Example: with constraint None and an inactive onLeft, the search moves to onLeft's own
		// left link, recursing until an active link, a blocking constraint, or a missing link
		// whose owner falls back to Get.
		if (isActiveKey(onLeft))
		{
			return onLeft;
		}
		// Vertical and Explicit block this axis, so only an active explicit link can be used.
		if (constraint == Constraint.Vertical || constraint == Constraint.Explicit)
		{
			return null;
		}
		return ((onLeft != null) ? onLeft.GetLeft() : Get(Vector3.left, true));
	}

	private UIKeyNavigation GetRight()
	{
		if (isActiveKey(onRight))
		{
			return onRight;
		}
		if (constraint == Constraint.Vertical || constraint == Constraint.Explicit)
		{
			return null;
		}
		return ((onRight != null) ? onRight.GetRight() : Get(Vector3.right, true));
	}

	private UIKeyNavigation GetUp()
	{
		if (isActiveKey(onUp))
		{
			return onUp;
		}
		if (constraint == Constraint.Horizontal || constraint == Constraint.Explicit)
		{
			return null;
		}
		return ((onUp != null) ? onUp.GetUp() : Get(Vector3.up, false));
	}

	private UIKeyNavigation GetDown()
	{
		if (isActiveKey(onDown))
		{
			return onDown;
		}
		if (constraint == Constraint.Horizontal || constraint == Constraint.Explicit)
		{
			return null;
		}
		return ((onDown != null) ? onDown.GetDown() : Get(Vector3.down, false));
	}

	/// <summary>
	/// Returns null when autoFindNeighbor is off or no candidate qualifies. Disabled UIButtons are
	/// skipped, and candidates are checked for visibility using this component's checkVisibility.
	/// </summary>
	protected UIKeyNavigation Get(Vector3 myDir, bool horizontal)
	{
		if (autoFindNeighbor)
		{
			Transform transform = base.transform;
			// Turning the direction into world space keeps the search correct for rotated panels.
			myDir = transform.TransformDirection(myDir);
			Vector3 center = GetCenter(base.gameObject);
			float bestScore = float.MaxValue;
			UIKeyNavigation result = null;
			for (int i = 0; i < list.size; i++)
			{
				UIKeyNavigation candidate = list[i];
				if (candidate == this)
				{
					continue;
				}
				UIButton button = candidate.GetComponent<UIButton>();
				if ((button == null || button.isEnabled) && (!checkVisibility || NGUITools.IsVisibleWidget(candidate.gameObject)))
				{
					Vector3 offset = GetCenter(candidate.gameObject) - center;
					float dot = Vector3.Dot(myDir, offset.normalized);
					// A dot of at least 0.707 keeps candidates within about 45 degrees of the
					// direction.
					if (!(dot < 0.707f))
					{
						offset = transform.InverseTransformDirection(offset);
						if (horizontal)
						{
							// The off-axis distance is doubled before scoring. Moving right, a
							// candidate at local (100, 0) scores 10000, while (80, 60) scores 6400
							// + 14400 = 20800, so the one straight ahead wins.
							offset.y *= 2f;
						}
						else
						{
							offset.x *= 2f;
						}
						float sqrMagnitude = offset.sqrMagnitude;
						// On equal scores the later candidate in the list replaces the earlier
						// one.
						if (!(sqrMagnitude > bestScore))
						{
							result = candidate;
							bestScore = sqrMagnitude;
						}
					}
				}
			}
			return result;
		}
		return null;
	}

	protected static Vector3 GetCenter(GameObject go)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null)
		{
			Vector3[] worldCorners = widget.worldCorners;
			// Corners 0 and 2 are diagonally opposite, so their midpoint is the widget's center.
			return (worldCorners[0] + worldCorners[2]) * 0.5f;
		}
		return go.transform.position;
	}

	protected void OnKey(KeyCode key)
	{
		// Keys are ignored unless this component is itself active and accepts collider input.
		if (isActiveKey(this))
		{
			OnKey_impl(key);
		}
	}

	private void OnKey_impl(KeyCode key)
	{
		UIKeyNavigation target = null;
		switch (key)
		{
		case KeyCode.LeftArrow:
			target = GetLeft();
			break;
		case KeyCode.RightArrow:
			target = GetRight();
			break;
		case KeyCode.UpArrow:
			target = GetUp();
			break;
		case KeyCode.DownArrow:
			target = GetDown();
			break;
		// Tab tries right, down, up, then left; with Shift the order becomes left, up, down,
		// right.
		case KeyCode.Tab:
			if (Joystick.GetKey(KeyCode.LeftShift) || Joystick.GetKey(KeyCode.RightShift))
			{
				target = GetLeft();
				if (target == null)
				{
					target = GetUp();
				}
				if (target == null)
				{
					target = GetDown();
				}
				if (target == null)
				{
					target = GetRight();
				}
			}
			else
			{
				target = GetRight();
				if (target == null)
				{
					target = GetDown();
				}
				if (target == null)
				{
					target = GetUp();
				}
				if (target == null)
				{
					target = GetLeft();
				}
			}
			break;
		}
		// Other keys leave target null, and SelectGO then leaves the selection unchanged.
		SelectGO(target);
	}

	private void SelectGO(UIKeyNavigation go)
	{
		if (go != null)
		{
			go.startsSelected = true;
			// The target's autoDeselectToggle switches off the toggle on this component, the one
			// being left.
			if (go.autoDeselectToggle)
			{
				UIToggle toggle = GetComponent<UIToggle>();
				if (toggle)
				{
					toggle.value = false;
				}
			}
			UICamera.selectedObject = go.gameObject;
			if (go.autoSelectToggle)
			{
				UIToggle targetToggle = go.GetComponent<UIToggle>();
				if (targetToggle)
				{
					targetToggle.value = true;
				}
			}
			// The flag moves to the new component, so UpdateSelection reselects only it.
			if (go != this)
			{
				startsSelected = false;
			}
			UICenterOnClick centerOnClick = go.GetComponent<UICenterOnClick>();
			if (centerOnClick != null)
			{
				centerOnClick.OnClick();
			}
		}
	}

	protected void OnClick()
	{
		// When both this and the onClick object are active, a click hands selection to that
		// object; otherwise a click selects this outside the controller scheme.
		if (NGUITools.GetActive(this) && NGUITools.GetActive(onClick))
		{
			UICamera.selectedObject = onClick;
		}
		else if (UICamera.currentScheme != UICamera.ControlScheme.Controller)
		{
			SelectGO(this);
		}
	}

	private bool isActiveKey(UIKeyNavigation key)
	{
		// Uses the BoxCollider cached in Start for ScreenController's input check.
		return NGUITools.GetActive(key) && ScreenController.ScreenInput.CheckColliderInput(key._collider);
	}

	/// <summary>
	/// RightArrow selects this only when it has no left link, LeftArrow only when it has no right
	/// link, and any other key selects it unconditionally.
	/// </summary>
	public void CheckFirstOrLast(KeyCode key)
	{
		UIKeyNavigation link = null;
		if (key == KeyCode.RightArrow)
		{
			link = onLeft;
		}
		if (key == KeyCode.LeftArrow)
		{
			link = onRight;
		}
		if (link == null)
		{
			SelectGO(this);
		}
	}
}
