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
        // is reactivated. Each platform's flag is read as ShopProduct picks its market.
#if UNITY_IOS && GAMEKIT
        gameObject.SetActive(gameKit);
#elif UNITY_IOS
        gameObject.SetActive(iOS);
#elif UNITY_WEBGL
        gameObject.SetActive(webGL);
#else
        gameObject.SetActive(android);
#endif
    }

    void OnEnable()
    {
        UpdateState();
    }

}
