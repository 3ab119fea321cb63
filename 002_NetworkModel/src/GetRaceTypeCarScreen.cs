/// <summary>Shown once a race-modified car has been got: names the car (the current one); the button closes it.</summary>
public class GetRaceTypeCarScreen : IScreen
{
    public UILabel carNameLabel;
    public UIButton okButton;

    private void Awake()
    {
        okButton.onClick.Add(new EventDelegate(PopMe));
    }

    public override void OnPush()
    {
        base.OnPush();
        var info = InfoCarData.instance.CarInfoByName(Settings.Instance.currentCar.Model);
        if (carNameLabel && info != null)
            carNameLabel.text = info.fullName;
    }
}
