/// <summary>An achievement that follows races: it hooks its stage events when a race starts and unhooks them when the race goes.</summary>
public interface IAchievRace
{
    void OnRaceStart();
    void OnRaceDestroy();
}

/// <summary>An achievement that counts money spent.</summary>
public interface IAchievSpendMoney
{
    void OnSpendMoney(Money price, Money.SpendType spendType);
}
