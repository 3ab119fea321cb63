/*
 * Lobby screen for local multiplayer. The player picks a car class with toggles, plus a win target
 * and an opponent setting. When the chosen class is above the highest class among the player's own
 * cars, the race controls are hidden. In their place a shop area appears, with up to three car
 * slots that open the shop for that car. Starting a race writes the choices into a fresh
 * SplitCarsTexturesHolder and pushes the car-select screen. Activating, pushing or popping this
 * screen destroys any leftover holder, so series data never survives a return to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalMultiplayerMainScreen : IScreen
{
    public List<ShopMenu.CarClassToggle> carClasses = new List<ShopMenu.CarClassToggle>();

    [SerializeField]
    private SplitCars splitCars;
    [SerializeField]
    [Space(10)]
    private ToggleSelector winSelector;
    [SerializeField]
    private ToggleSelector opponentSelector;
    [SerializeField]
    private ToggleSelector classesFilter;
    [SerializeField]
    [Space(10)]
    private GameObject shopGO;
    [SerializeField]
    private CarListElement car1;
    [SerializeField]
    private CarListElement car2;
    [SerializeField]
    private CarListElement car3;
    [SerializeField]
    [Space(10)]
    private UIButton raceBtn;

    /// <summary>
    /// Caches, per class, the left-side list from LocalMultiplayerCarFactory. Cars for a class are
    /// built only once per screen instance, so their random paint is kept between visits.
    /// </summary>
    private Dictionary<InfoCarData.CarClass, List<CarList.CarData>> carDict = new Dictionary<InfoCarData.CarClass, List<CarList.CarData>>();
    private List<CarListElement> _cars;
    bool inited;

    /// <summary>
    /// Returns the highest class among the profile's cars, or Chapter1 when the profile has none.
    /// It relies on the enum order of CarClass.
    /// </summary>
    private InfoCarData.CarClass maxClass
    {
        get
        {
            InfoCarData.CarClass result = InfoCarData.CarClass.Chapter1;
            foreach (NetworkModel.Car car in Settings.Instance.profile.Cars)
            {
                InfoCarData.CarClass carClass = InfoCarData.CarClassByName(car.Model);
                if (carClass > result)
                    result = carClass;
            }
            return result;
        }
    }

    private List<CarListElement> cars
    {
        get
        {
            // Built on first use so the serialized slot references are read after deserialization.
            if (_cars == null)
            {
                _cars = new List<CarListElement>() { car1, car2, car3 };
            }
            return _cars;
        }
    }

    private void Start()
    {
        // The filter listener is attached before InitClassFilter, so setting the initial selection
        // also loads that class's cars.
        splitCars.Init(false);
        raceBtn.AddOnClick(new EventDelegate(onRaceClick));
        classesFilter.AddListener(OnFilter);
        InitClassFilter();
        for (int i = 0; i < cars.Count; i++)
        {
            // Copying i gives each click handler its own slot index instead of the loop's final
            // value.
            int index = i;
            cars[i].OnClickAction += () => OnCarClick(index);
        }
        // Lets Activate skip OnFilter until Start has wired the controls.
        inited = true;
    }

    private void onRaceClick()
    {
        // The first toggle whose value is on decides the class; with none on, nothing starts.
        ShopMenu.CarClassToggle carToggle = carClasses.Find(a => a.toggle.value);
        if(carToggle == null)
        {
            return;
        }
        var holder = SplitCarsTexturesHolder.GetInstance();
        holder.carClass = carToggle.carClass;
        // Selector positions are zero-based, so position 2 means a target of 3 wins.
        holder.wins = winSelector.selected + 1;
        holder.aiOpponents = opponentSelector.selected;
        // Both counters start at zero for the new series; the result screen increments them.
        holder.winsLeft = 0;
        holder.winsRight = 0;
        ScreenController.instance.PushScreen<LocalMultiplayerSelectCarScreen>(true, true);
    }

    private void OnCarClick(int index)
    {
        var element = cars[index];
        // The shop reads these static fields to open on this car and pop back here after a
        // purchase.
        ShopMenu.CarToSelect = element.carInfo.id;
        ShopMenu.PopScreenOnBuy = true;
        ScreenController.instance.PushScreen<ShopMenu>(true, true);
    }

    private void InitClassFilter()
    {
        classesFilter.selected = carClasses.FindIndex(a => a.carClass == maxClass);
        OnFilter();
    }

    public void OnFilter()
    {
        ShopMenu.CarClassToggle carToggle = carClasses.Find(a => a.toggle.value);
        if (carToggle == null)
        {
            return;
        }
        InfoCarData.CarClass carClass = carToggle.carClass;
        LoadCarsByCategory(carClass);
    }

    private void LoadCarsByCategory(InfoCarData.CarClass carClass)
    {
        // True only for classes above the player's highest owned class. In that case the shop area
        // shows and the race, opponent and win controls hide.
        bool maximum = carClass > maxClass;
        shopGO.SetActive(maximum);
        raceBtn.gameObject.SetActive(!maximum);
        opponentSelector.gameObject.SetActive(!maximum);
        winSelector.gameObject.SetActive(!maximum);
        if (maximum)
        {
            if(!carDict.ContainsKey(carClass))
            {
                var carsByCategory = LocalMultiplayerCarFactory.GetCarsByCategory(carClass, splitCars);
                carDict.Add(carClass, carsByCategory._1);
            }
            // A single car goes in the middle slot. Otherwise every slot is shown and bound by
            // index, which expects at least three entries.
            int count = carDict[carClass].Count;
            if(count == 1)
            {
                cars[0].SetActiveSafe(false);
                cars[1].BindCar(carDict[carClass][0]);
                cars[2].SetActiveSafe(false);
            } else
            {
                for (int i = 0; i < cars.Count; i++)
                {
                    cars[i].SetActiveSafe(true);
                    cars[i].BindCar(carDict[carClass][i]);
                }
            }
        }
    }

    public override void Activate()
    {
        base.Activate();
        if (inited)
        {
            // Coming back to the lobby drops any series in progress and reloads the selected
            // class.
            if (SplitCarsTexturesHolder.Instance)
                SplitCarsTexturesHolder.Instance.Destroy();
            OnFilter();
        }
    }
    
    public override void OnPush()
    {
        base.OnPush();
        if (SplitCarsTexturesHolder.Instance)
            SplitCarsTexturesHolder.Instance.Destroy();
    }
    
    public override void OnPop()
    {
        base.OnPop();
        if (SplitCarsTexturesHolder.Instance)
            SplitCarsTexturesHolder.Instance.Destroy();
    }
}
