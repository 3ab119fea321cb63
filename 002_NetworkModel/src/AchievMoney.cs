/*
 * Progress is the common fund balance over needCommonValue, as a float.
 */
using NetworkModel;

public class AchievMoney : Achiev
{
    public double needCommonValue;

    public override float Progress()
    {
        return (float)(Settings.Instance.fund.common / needCommonValue);
    }
}
