/*
 * Fades a UI widget by how long its object has been still: any movement resets a timer, and the
 * idle time is sampled on alphaByTime.
 */
using UnityEngine;

public class AlphaByMoving : MonoBehaviour
{

    public UIWidget widget;
    private Vector3 lastPos;
    private float lastTime;
    public AnimationCurve alphaByTime = new AnimationCurve();

    void Start()
    {
        lastPos = transform.position;
        lastTime = Time.time;
    }

    void Update()
    {
        if (widget)
        {
            float distance = Vector3.Distance(transform.position, lastPos);
            if (distance > Mathf.Epsilon)
            {
                lastTime = Time.time;
                lastPos = transform.position;
            }
            var dalpha = alphaByTime.Evaluate(Time.time - lastTime);
            // Each frame closes only a deltaTime fraction of the gap to the curve value, so alpha
            // eases instead of jumping; at 60 fps that is about 1/60 of the gap.
            widget.alpha += (dalpha - widget.alpha) * Time.deltaTime;
        }
    }

}
