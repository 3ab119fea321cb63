/*
 * Shows or hides the car shower's child named shadow_garage according to disableShadow, and
 * retries in Update until that child is found. Start resolves the CarShower. Each enable resets
 * the shower and clears the activated flag, so the shadow is applied again.
 */
using UnityEngine;

public class WrapWorkshopInitializer : MonoBehaviour
{
    private CarShower carShower;
    public bool activateOnEnable = false;
    public bool disableShadow = false;
    private bool activated = false;

    private void ResolveDependencies()
    {
        carShower = CarShower.holder.Resolve();
    }

    void Start()
    {
        ResolveDependencies();

        // Without activateOnEnable, Start leaves activated false, so Update still applies the
        // shadow once the child exists.
        if (!activateOnEnable)
            return;
        
        GameObject go = carShower.gameObject.GetFirstChildByName("shadow_garage");
        if (go != null)        
        {
            go.SetActive(!disableShadow);
            activated = true;
        }

    }

    private void OnEnable()
    {
        activated = false;
        if (carShower)
            carShower.Reset();


        if (carShower == null || !activateOnEnable)
            return;

        GameObject go = carShower.gameObject.GetFirstChildByName("shadow_garage");
        if (go != null)
            go.SetActive( !disableShadow );

    }

    void Update()
    {
        if(carShower == null || activated)
            return;

        GameObject go = carShower.gameObject.GetFirstChildByName("shadow_garage");
        if (go != null)
        {
            go.SetActive(!disableShadow);
            activated = true;
        }
    }
}
