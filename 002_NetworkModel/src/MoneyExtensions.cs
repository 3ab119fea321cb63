/// <summary>Money shown as a price tag.</summary>
public static class MoneyExtensions
{
    /// <summary>The amounts as Money.ToString writes them; as a price (isPr) without the currency sign, the icon beside the label shows it.</summary>
    public static string ToString(this Money money, bool isPr)
    {
        return money.ToString(" ", !isPr);
    }
}
