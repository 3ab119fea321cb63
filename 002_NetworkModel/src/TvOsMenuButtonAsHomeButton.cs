using UnityEngine;

public class TvOsMenuButtonAsHomeButton : MonoBehaviour {
    static int allowExitToHomeCounter = 0;
    static bool force = false;

    public static void AllowExit (bool cforce) {
        if (cforce) force = true; else allowExitToHomeCounter++;
        UpdState();
    }
    public static void ResetAllowExit (bool cforce) {
        if (cforce)force = false; else allowExitToHomeCounter--;
        UpdState();
    }

    static void UpdState () {
        #if UNITY_TVOS
            Activation act = Activation.DISABLE_EXIT;
            if (force || allowExitToHomeCounter > 0) act = Activation.ENABLE_EXIT;

            Debug.Log("Activation :" + act.ToString() + " (" + force.ToString() + "|" + allowExitToHomeCounter.ToString() + ")");
            TVRemote.SetActivation (act);
        #endif
    }

    void OnEnable () { AllowExit(false); }
    void OnDisable () { ResetAllowExit(false); }
}
