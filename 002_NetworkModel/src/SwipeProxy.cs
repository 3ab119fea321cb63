/*
 * Swipe listener that turns horizontal swipes inside a screen zone into press events with a signed
 * pressure on its event id. Start finds the Swipe component, uses the screen's dpi if one is
 * reported, resolves the listener through the base Start, and then subscribes.
 */
using UnityEngine;
using dependency;

public class SwipeProxy : EventProxy, SwipeListener
{
	public AnimationCurve swipeLengthDependOnScreenWidth_InInch;
	public AnimationCurve swipeStrenghtInTime;
	private float dpi = 100;
	public float maxTime;
	public GUIText text;
	public float zoneStart = 0, zoneEnd = 1f;
	
	Swipe swipe;

	new void Start ()
	{
		DependencyInjectionExt.ResolveObject<Swipe>(this, out swipe);
		dpi = Screen.dpi > 0 ? Screen.dpi : dpi;
		base.Start ();
		swipe.Add (this);
	}

	void OnDestroy()
	{
		if (swipe != null)
			swipe.Remove (this);
	}

	public bool SwipeUpdate(SwipeInfo swipe)
	{
		// The minimum swipe length in pixels comes from a curve of inches over screen width in
		// inches. For example, 1000 px at 200 dpi is 5 in; if the curve gives 0.5 in, the
		// threshold is 100 px.
		float sw = swipeLengthDependOnScreenWidth_InInch.Evaluate(Screen.width / dpi) * dpi;
		// Both ends are clamped into the zone, so the part of a swipe outside the zone does not
		// count. A swipe entirely outside the zone measures 0.
		float swipeVal = Mathf.Clamp (swipe.end.x, zoneStart * Screen.width, zoneEnd * Screen.width) 
            - Mathf.Clamp(swipe.start.x, zoneStart * Screen.width, zoneEnd * Screen.width);
		// A swipe longer than maxTime is marked handled without sending a press.
		if (swipe.duration > maxTime)
			return true;
		if (Mathf.Abs (swipeVal) < sw)
			return false;
		
		// The sign gives the direction. The magnitude comes from the duration curve, clamped to
		// between 2ε and 1, so it is never zero.
		float pressure = (swipeVal < 0 ? -1 : 1) * 
			Mathf.Clamp (swipeStrenghtInTime.Evaluate (swipe.duration), 2f * Mathf.Epsilon, 1);        
		if (text != null)
			text.text = pressure.ToString ();

        if (text)
            text.text = pressure.ToString();

		// The press is sent with isDown true. Nothing in this class sends a release.
		listener.OnPress (id, true, pressure);

		return true;
	}

	public void SwipeEnd(SwipeInfo swipe)
	{
	}
}
