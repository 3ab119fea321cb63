/*
 * Turns its game object on or off at Awake, on enable or from the context menu, based on
 * serialized platform flags. On TV builds, SameAsTvOS with TvOS set keeps the object only for the
 * Gamepad or All joystick types; otherwise only AndroidTv On keeps it. Other builds follow the
 * Android flag alone.
 */
using UnityEngine;

public class PlatformFilter : MonoBehaviour
{
    public enum AndroidTvType
    {
        SameAsTvOS = 0,
        On = 1,
        Off = 2
    }

    [SerializeField]
    private AndroidTvType AndroidTv;

    [SerializeField]
    private bool TvOS = true;

    [SerializeField]
    private Joystick.JoysticType tvOSType = Joystick.JoysticType.All;

    [SerializeField]
    private bool Android = true;

    [SerializeField]
    private bool iOS = true;

    [SerializeField]
    private bool webGL = true;

    [SerializeField]
    private bool gameKit = true;

    private void Awake()
    {
        UpdateState();
    }

    [ContextMenu("Execute")]
    public void UpdateState()
    {
        if (Settings.TvVersion)
        {
            if (AndroidTv == AndroidTvType.SameAsTvOS && TvOS)
            {
                gameObject.SetActive((tvOSType == Joystick.JoysticType.Gamepad) || (tvOSType == Joystick.JoysticType.All));
            }
            else
            {
                gameObject.SetActive(AndroidTv == AndroidTvType.On);
            }
        }
        else
        {
            gameObject.SetActive(Android);
        }
    }

    void OnEnable()
    {
        UpdateState();
    }
}
