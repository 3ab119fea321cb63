/// <summary>
/// Accumulates the common currency spent installing parts and reports progress as that total over
/// the common target.
/// </summary>
public class AchievSpendOnUpgrades : Achiev, IAchievSpendMoney
{
    public float common;

    public void OnSpendMoney(Money price, Money.SpendType spendType)
    {
        if (spendType == Money.SpendType.InstallParts) SaveData(price.common);
    }

    public override float Progress()
    {
        return (float)GetData() / common;
    }
}
