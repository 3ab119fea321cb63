/*
 * Confirmation popup that records in the profile's Info dictionary that it has been shown, each
 * time it closes through CloseWithResult. Confirming closes it with a positive result.
 */
using UnityEngine;


public class WarningAnotherCarClass : ConfirmPayScreen
{
    const string kWarningAnotherClassPopup = "warning_another_class_popup";

    void Awake()
    {
        
    }


    public static bool isPopUpShowed {
        get {
            // Only the key's presence is checked; the stored "true" value is never read.
            return Settings.Instance.profile.Info.ContainsKey(kWarningAnotherClassPopup);
        }
        set {
            if (value) {
                // The guards make repeated sets harmless, since Dictionary.Add throws on a
                // duplicate key.
                if (!Settings.Instance.profile.Info.ContainsKey(kWarningAnotherClassPopup))
                    Settings.Instance.profile.Info.Add(kWarningAnotherClassPopup, "true");
            } else {
                if (Settings.Instance.profile.Info.ContainsKey(kWarningAnotherClassPopup))
                    Settings.Instance.profile.Info.Remove(kWarningAnotherClassPopup);
            }
        }
    }


    protected override void OnConfirmClcik()
	{ 
		CloseWithResult (new Result (true, string.Empty)); 
	}

    protected override void CloseWithResult(Result result)
    {
        // The flag is set before the base close runs, so every close that goes through this
        // override records it.
        isPopUpShowed = true;

        base.CloseWithResult(result);
    }
}
