/*
 * Shows a pin while GSChampionshipEndScreen.isValidForPin is true. It re-checks on enable and
 * whenever Championship reports a status update or a collected prize. Subscriptions added in
 * OnEnable are removed in OnDisable.
 */
using UnityEngine;

public class GSPrizePin : MonoBehaviour
{
    [SerializeField]
    private GameObject pinRoot;

    private void Awake() {
        Show(false);
    }

    private void OnEnable() {
        if (Championship.Instance){ 
            Championship.Instance.onStatusUpdate += onStatusUpdate;
        }
        Championship.OnCollectPrize += onStatusUpdate;
        onStatusUpdate();
    }

    private void OnDisable() {
        Championship.OnCollectPrize -= onStatusUpdate;
        if (Championship.Instance)
        {
            Championship.Instance.onStatusUpdate -= onStatusUpdate;
        }
    }

    private void onStatusUpdate() {
       Show(GSChampionshipEndScreen.isValidForPin);
    }

    private void Show(bool state) {
        pinRoot.SetActive(state);
    }
}
