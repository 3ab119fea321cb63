/*
 * Builds the car choices for a local two-player race in one car class. The class picks three cars
 * from the matching SplitCars fields. Each car is then copied into two parallel lists: the first
 * gets a random race-only paint preset, and the second gets the next race-only preset, wrapping to
 * the start. Entries at the same index in both lists are the same car model in different paint.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalMultiplayerCarFactory
{

    /// <summary>
    /// The switch covers Chapter1 to Chapter5 only. Each case takes the three SplitCars fields
    /// whose suffix goes with that class.
    /// </summary>
    public static Tuple<List<CarList.CarData>, List<CarList.CarData>> GetCarsByCategory(InfoCarData.CarClass carClass, SplitCars splitCars)
    {
        List<CarList.CarData> datas = null;
        switch (carClass)
        {
            case InfoCarData.CarClass.Chapter1:
                datas = new List<CarList.CarData>() { new CarList.CarData(splitCars.car1_8), new CarList.CarData(splitCars.car2_8), new CarList.CarData(splitCars.car3_8) };
                break;
            case InfoCarData.CarClass.Chapter2:
                datas = new List<CarList.CarData>() { new CarList.CarData(splitCars.car1_4), new CarList.CarData(splitCars.car2_4), new CarList.CarData(splitCars.car3_4) };
                break;
            case InfoCarData.CarClass.Chapter3:
                datas = new List<CarList.CarData>() { new CarList.CarData(splitCars.car1_2), new CarList.CarData(splitCars.car2_2), new CarList.CarData(splitCars.car3_2) };
                break;
            case InfoCarData.CarClass.Chapter4:
                datas = new List<CarList.CarData>() { new CarList.CarData(splitCars.car1_1), new CarList.CarData(splitCars.car2_1), new CarList.CarData(splitCars.car3_1) };
                break;
            case InfoCarData.CarClass.Chapter5:
                datas = new List<CarList.CarData>() { new CarList.CarData(splitCars.car1_0), new CarList.CarData(splitCars.car2_0), new CarList.CarData(splitCars.car3_0) };
                break;
        }


        // _1 collects the left-side copies and _2 the right-side copies, in the same order as
        // datas.
        var result = new Tuple<List<CarList.CarData>, List<CarList.CarData>>();
        result._1 = new List<CarList.CarData>();
        result._2 = new List<CarList.CarData>();
        foreach (var data in datas)
        {
            List<CarVisualPreset> datasFinal = data.paintData.Presets.FindAll(p => p.RaceOnly);
            // The integer Random.Range excludes its upper bound, so index falls in 0 to Count - 1
            // of the race-only presets.
            int index = Random.Range(0, datasFinal.Count);
            CarList.CarData leftCar = new CarList.CarData(data);
            CarVisualPreset presetLeft = datasFinal[index];
            // Reference equality turns the preset's position in the filtered list back into its
            // position in the full Presets list, which is what presetIdx stores.
            var leftIndex = data.paintData.Presets.FindIndex(p => (object)p == (object)presetLeft);
            leftCar.presetIdx = leftIndex;
            result._1.Add(leftCar);

            // Stepping to the next race-only preset gives the right side a different paint when
            // there are at least two. For example, with 3 presets and index 2, the right car gets
            // (2 + 1) % 3 = 0. With a single preset, both sides share it.
            index = (index + 1) % datasFinal.Count;
            CarList.CarData rightCar = new CarList.CarData(data);
            CarVisualPreset presetRight = datasFinal[index];
            var rightIndex = data.paintData.Presets.FindIndex(p => (object)p == (object)presetRight);
            rightCar.presetIdx = rightIndex;
            result._2.Add(rightCar);
        }
        return result;
    }

}
