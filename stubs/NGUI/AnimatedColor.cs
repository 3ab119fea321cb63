// Stand-in for the NGUI toolkit: AnimatedColor — pushes its (animated) colour to the widget it sits on each frame.
using UnityEngine;

public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	void LateUpdate()
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = color;
	}
}
