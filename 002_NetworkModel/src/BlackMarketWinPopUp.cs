/*
 * Shows one blueprint reward from the crate screen: the car picture and type, a gold or silver
 * print, and the collected-to-required parts count. isShowed stays true from Show until Hide, and
 * BlackMarketRewardScreen polls it to know when to continue. In normal mode only OK is offered. In
 * all-collected mode, Get closes the popup, returns to the garage and opens the shop with the car
 * preselected.
 */
using UnityEngine;

public class BlackMarketWinPopUp : IScreen {

    [SerializeField] private CarTexture car;

    [Header("Blueprint")]
    [SerializeField] private GameObject goldPrint;
    [SerializeField] private GameObject silverPrint;
    [SerializeField] private UILabel    blueprintCountTxt;

    [Header("Buttons")]
    [SerializeField] private UIButton okBtn;
    [SerializeField] private UIButton getBtn;

    [Header("Congrats txt")]
    [SerializeField] private GameObject congratTxt;
    [SerializeField] private GameObject allcongratTxt;

    [Header("Get txt")]
    [SerializeField] private GameObject getTxt;
    [SerializeField] private GameObject allgetTxt;

    public  bool isShowed {get;private set;}
    private string _currentCarName;
    [SerializeField]
    public string streetType = "STREET TYPE";
    [SerializeField]
    public string raceType = "RACE TYPE";
    private int rewardbluePrintsCollectedCount;

    private void Awake() {
        okBtn.AddOnClick(new EventDelegate(onOkClick));
        getBtn.AddOnClick(new EventDelegate(onGetClick));
    }

    public void Show(Reward reward, bool allCollected) {
        isShowed            = true;
        _currentCarName = reward.carName;
        // The print colour comes from the reward, and the type text from the car's modification,
        // street or race.
        var isGoldBlueprint = reward.isGoldBluePrint;
        rewardbluePrintsCollectedCount = reward.bluePrintsCollectedCount;
        car.SetCarNameByID(_currentCarName);
        silverPrint.SetActive(!isGoldBlueprint);
        goldPrint.SetActive(isGoldBlueprint);
        var mod = CarBlueprints.CarModification(reward.carName);
        var txtType = mod == InfoCarData.CarModification.Street ? streetType : raceType;
        car.LoadTexture(_currentCarName, mod);
        car.SetCarType(txtType);
        SetAllCollected(allCollected);
    }

    private void SetAllCollected(bool state) {
        congratTxt.SetActive(!state);
        allcongratTxt.SetActive(state);

        getTxt.SetActive(!state);
        allgetTxt.SetActive(state);

        okBtn.gameObject.SetActive(!state);
        getBtn.gameObject.SetActive(state);
        
        // In all-collected mode the count is read live from CarBlueprints. Otherwise it uses the
        // reward's own collected count, giving text such as 3/8.
        var collected = state
                ? CarBlueprints.GetBlueprintPartsCollected(_currentCarName)
                : rewardbluePrintsCollectedCount;
        var required  = CarBlueprints.GetBlueprintPartsRequired(_currentCarName);
        blueprintCountTxt.text = $"{collected}/{required}";
    }

    public void Hide() {
        // The flag is cleared before popping so the waiting reward coroutine resumes.
        isShowed = false;
        ScreenController.instance.PopScreen();
    }

    private void onOkClick() {
        Hide();
    }

    private void onGetClick() {
        Hide();

        // The shop preselects this car only when a car name was recorded.
        if (!string.IsNullOrEmpty(_currentCarName)) {
            ShopMenu.CarToSelect = _currentCarName;
        }

        var s = ScreenController.instance;
        s.PopScreenTo<GarageMenu>();
        s.PushScreen<ShopMenu>();
    }

}
