using Soomla.Store;
using Xunit;

// The game's Money code spending from the player's balances, kept in the Soomla store stand-in.
public class VendorTests
{
    // With 30 bought and 70 earned dollars, a price of 150 is refused and changes nothing; a price of
    // 50 is taken from the bought dollars first, then from the earned ones.
    [Fact]
    public void SpendBeyondBalanceIsRefusedAndSpendWithinLowersIt()
    {
        TestGame.NewPlayer();
        Money.ResetBalance(0, 0, 30, 70);

        Assert.False(new Money(150, 0).SpendIt(Money.SpendType.Car));
        Assert.Equal(100, Settings.Instance.UpdateAndGetFund().common);

        Assert.True(new Money(50, 0).SpendIt(Money.SpendType.Car));
        var fund = Settings.Instance.UpdateAndGetFund();
        Assert.Equal(50, fund.common);
        Assert.Equal(0, ((VirtualCurrency)StoreInfo.GetItemByItemId("currency_common_bought")).GetBalance());
        Assert.Equal(50, ((VirtualCurrency)StoreInfo.GetItemByItemId("currency_common")).GetBalance());
    }
}
