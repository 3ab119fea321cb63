/*
 * One player's half of the local multiplayer car selection. SetCars binds up to three slot
 * elements to a car list. Clicking a slot selects that car, shows its name and painted texture,
 * and records its full model name. The Select button confirms the choice and Again withdraws it;
 * each raises OnSelectCar with the new state. Repaint switches which button shows and whether the
 * slots take input, so slots are locked while a choice is confirmed. SetCars must run before
 * SelectCar or selected, since both index the stored list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalMultiplayerSelectCarPlayer : MonoBehaviour
{
    [SerializeField]
    private CarTexture car;

    [Space(10)]
    [SerializeField]
    private CarListElement opponent1;
    [SerializeField]
    private CarListElement opponent2;
    [SerializeField]
    private CarListElement opponent3;
    [Space(10)]
    [SerializeField]
    private UIButton selectBtn;
    [SerializeField]
    private UIButton againBtn;

    /// <summary>
    /// Index into _carDataList of the car currently shown.
    /// </summary>
    private int selectedIndex;
    private List<CarList.CarData> _carDataList;
    private List<CarListElement> _opponents;

    /// <summary>
    /// Carries the new isCarSelected value after each confirm or cancel.
    /// </summary>
    public event Action<bool> OnSelectCar;
    /// <summary>
    /// Raised before SelectCar when the already selected slot is clicked again.
    /// </summary>
    public event Action OnSameCarClick;

    public bool isCarSelected { get; private set; }

    public string modelName { get; set; }

    public CarList.CarData selected { get { return _carDataList[selectedIndex]; } }

    public Texture MainTexture { get { return car.GetTexture(); } }
    
    /// <summary>
    /// againBtn in the Cancel state; selectBtn in Select and None.
    /// </summary>
    public UIButton currentActiveButton { get; private set; }

    private List<CarListElement> opponents
    {
        get
        {
            if (_opponents == null)
            {
                _opponents = new List<CarListElement>() { opponent1, opponent2, opponent3 };
            }
            return _opponents;
        }
    }


    /// <summary>
    /// Select shows the Select button and unlocks the slots; Cancel shows Again; None hides both
    /// buttons.
    /// </summary>
    public enum State
    {
        None,
        Select,
        Cancel
    }

    // Use this for initialization
    void Start()
    {
        selectBtn.AddOnClick(new EventDelegate(() => onClickApply()));
        againBtn.AddOnClick(new EventDelegate(() => onClickCancel()));
        for (int i = 0; i < opponents.Count; i++)
        {
            var opp = opponents[i];
            // The copied index gives each slot handler its own value rather than the loop's final
            // one.
            int index = i;
            opp.OnClickAction += () => Opponent_OnClickAction(index);
        }
    }

    private void Opponent_OnClickAction(int index)
    {
        if (selectedIndex == index && OnSameCarClick != null)
        {
            OnSameCarClick();
        }
        SelectCar(index);
    }

    public void SetCars(List<CarList.CarData> carDataList)
    {
        isCarSelected = false;
        _carDataList = carDataList;
        // A single car goes in the middle slot. Otherwise slot i is bound to car i, which expects
        // at least three entries.
        if (_carDataList.Count == 1)
        {
            opponents[0].SetActiveSafe(false);
            opponents[1].BindCar(carDataList[0]);
            opponents[2].SetActiveSafe(false);
        }
        else
        {
            for (int i = 0; i < opponents.Count; i++)
            {
                opponents[i].BindCar(carDataList[i]);
            }
        }

        // A new list always returns to the unconfirmed Select state.
        Repaint(State.Select);
    }

    public void SelectCar(int index)
    {
        // The modulo maps a slot index onto the list. With one car, the middle slot's index 1
        // becomes 0. The toggle below still uses the slot index, so the middle slot is the one
        // switched on.
        selectedIndex = (index) % _carDataList.Count;
        var dataCar = _carDataList[selectedIndex];
        car.SetCarNameByID(dataCar.name);
        car.LoadTexture(dataCar.name, dataCar.presetId);
        // modelName holds the full name from InfoCarData, not the short ID in dataCar.name.
        modelName = InfoCarData.instance.CarInfoByName(dataCar.name).fullName;
        UIToggle toggle = opponents[index].toggle;
        if (toggle)
            toggle.value = true;

    }

    private void onClickApply()
    {
        isCarSelected = true;
        Repaint(State.Cancel);
        if (OnSelectCar != null)
            OnSelectCar(isCarSelected);
    }

    private void onClickCancel()
    {
        isCarSelected = false;
        Repaint(State.Select);
        if (OnSelectCar != null)
            OnSelectCar(isCarSelected);
    }

    public void HideButtons()
    {
        Repaint(State.None);
    }

    private void Repaint(State state)
    {
        selectBtn.gameObject.SetActive(state == State.Select);
        againBtn.gameObject.SetActive(state == State.Cancel);
        currentActiveButton = state == State.Cancel ? againBtn : selectBtn;

        // Slots accept input only in the Select state, so a confirmed choice cannot be changed
        // without pressing Again.
        ScreenController.ScreenInput.SetInput(opponent1.gameObject, state == State.Select);
        ScreenController.ScreenInput.SetInput(opponent2.gameObject, state == State.Select);
        ScreenController.ScreenInput.SetInput(opponent3.gameObject, state == State.Select);
    }

    /// <summary>
    /// Disabling the panel always drops a confirmed choice.
    /// </summary>
    void OnDisable()
    {
        isCarSelected = false;
    }
}
