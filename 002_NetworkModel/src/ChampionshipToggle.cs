/*
 * Switches one championship slot between showing a car class label and showing its "on" object.
 */
using UnityEngine;

public class ChampionshipToggle : MonoBehaviour
{
    [SerializeField]
    GameObject onGameObject;

    [SerializeField]
    CarClassLabel carClassLabel;

    public void Show(InfoCarData.CarClass carClass)
    {
        show(true);
        carClassLabel.carClass = carClass;
    }

    public void Complete()
    {
        show(false);
    }

    void show(bool state)
    {
        // The two objects are shown in opposite states: the current slot shows the label, and a
        // completed slot shows onGameObject.
        onGameObject.SetActive(!state);
        carClassLabel.gameObject.SetActive(state);
    }

    void OnValidate()
    {
        onGameObject.MustBeNotNull("on is null!");
        carClassLabel.MustBeNotNull();
    }
}
