using UnityEngine;

public class UIOnlyForPlatform : MonoBehaviour
{
    [SerializeField]
    private bool android = true;
    [SerializeField]
    private bool iOS = true;
    [SerializeField]
    private bool webGL = true;
    [SerializeField]
    private bool gameKit = true;

    void Awake()
    {
        if (enabled)
        {
            UpdateState();
        }
    }

    [ContextMenu("Execute")]
    public void UpdateState()
    {
        // Deactivating the object disables OnEnable, so this does not run again until the object
        // is reactivated.
        gameObject.SetActive(android);
    }

    void OnEnable()
    {
        UpdateState();
    }

}
