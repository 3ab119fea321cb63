/*
 * Cycles a label through the profile's car list: Start finds the profile's current car, Next and
 * Prev step with wrap-around, and each change refreshes the label and rebuilds the shared player
 * car list from every CarSelectLabel under the same root.
 */
using System;
using UnityEngine;

public class CarSelectLabel : MonoBehaviour
{
    public UILabel label;
    private int   idx;

    public string currentCar
    {
        get { return Settings.Instance.profile.Cars[idx].Model; }
    }
    
    void Start()
    {
        // FindIndex returns -1 when no car's Model matches CurrentCar.
        idx = Settings.Instance.profile.Cars.FindIndex(new Predicate<NetworkModel.Car>(car => car.Model == Settings.Instance.profile.CurrentCar));

        UpdateText();
        UpdateLevelData();
    }

    public void Next()
    {
        SelectCar(idx + 1);
    }

    public void Prev()
    {
        SelectCar(idx - 1);
    }

    void SelectCar(int i)
    {
        var cnt = Settings.Instance.profile.Cars.Count - 1;

        idx = i;

        // Wraps both ways: with 3 cars, Prev from 0 selects 2 and Next from 2 selects 0.
        if (idx < 0)
        {
            idx = cnt;
        }
        else if (idx > cnt)
        {
            idx = 0;
        }

        UpdateText();
        UpdateLevelData();
    }

    void UpdateText()
    {
        label.text = currentCar;
    }

    void UpdateLevelData()
    {
        var columnNames = new System.Collections.Generic.List<string>();
        // The order of the components found sets the list order, so the first one becomes the
        // profile's current car.
        var columns = label.root.GetComponentsInChildren<CarSelectLabel>();

        for (var i=0; i < columns.Length; i++)
        {
            columnNames.Add(columns[i].currentCar);
        }

        Settings.Instance.levelData.playerCars = columnNames;

        Settings.Instance.profile.CurrentCar = columnNames[0];
    }

    static Predicate<NetworkModel.Car> beh;
}
