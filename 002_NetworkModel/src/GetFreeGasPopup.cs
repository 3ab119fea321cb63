/// <summary>Tells the player a free refill of gas has arrived: shows the gas now in the tank; the button closes it.</summary>
public class GetFreeGasPopup : IScreen
{
    public UILabel gasAmountLabel;
    public UIButton okButton;

    private void Awake()
    {
        okButton.onClick.Add(new EventDelegate(PopMe));
    }

    public override void OnPush()
    {
        base.OnPush();
        var gas = InfoCarData.instance.gasData;
        if (gasAmountLabel)
            gasAmountLabel.text = gas.GetAmountInt() + "/" + gas.maxGasAmount;
    }
}
