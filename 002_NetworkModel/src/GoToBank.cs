/// <summary>
/// "Not enough money" popup, pushed by ScreenController.ShowBank(price) after it chose the bank page and
/// transition: the bank button opens the bank on that page, the close button just closes the popup.
/// </summary>
public class GoToBank : IScreen
{
    public UIButton bankButton;
    public UIButton closeButton;

    private void Awake()
    {
        bankButton.onClick.Add(new EventDelegate(OpenBank));
        if (closeButton)
            closeButton.onClick.Add(new EventDelegate(PopMe));
    }

    private void OpenBank()
    {
        var controller = ScreenController.instance;
        var bank = controller.GetScreen<BankScreen>();
        PopMe();
        controller.ShowBank(BankScreen.Transition, bank.moneyType);
    }
}
