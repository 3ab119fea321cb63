// Stand-in for the NGUI toolkit: UIScrollView (a panel whose content is moved along one axis) and SpringPanel
// (moves a panel smoothly to a target position, then reports it).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical }

	public Movement movement = Movement.Horizontal;
	public float scrollWheelFactor = 0.25f;
	/// <summary>Whether the content may be moved by the user.</summary>
	public bool mShouldMove = true;

	Vector3 mStartPos;
	bool mStarted;

	void Awake() { mStartPos = transform.localPosition; mStarted = true; }

	/// <summary>Moves the content back to where it started.</summary>
	public void ResetPosition()
	{
		if (!mStarted) return;
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
		SpringPanel.Move(gameObject, mStartPos);
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target;
	public float strength = 10f;
	public OnFinished onFinished;

	/// <summary>Starts moving the object's panel towards pos (local position); onFinished is cleared.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	internal static void Move(GameObject go, Vector3 localPos)
	{
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null) panel.MoveTo(localPos);
		else go.transform.localPosition = localPos;
	}

	/// <summary>Jumps to the target now; the finish is still reported on the next update.</summary>
	internal void Snap() { Move(gameObject, target); }

	void Update()
	{
		Vector3 pos = transform.localPosition;
		Vector3 next = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * Time.unscaledDeltaTime));
		bool done = (next - target).sqrMagnitude < 0.01f;
		if (done) next = target;
		if (next != pos) Move(gameObject, next);
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}
}
