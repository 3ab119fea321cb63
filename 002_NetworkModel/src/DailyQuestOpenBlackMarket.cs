/*
 * Daily quest that counts black market boxes opened with a matching price type, adding each pack's
 * count. It listens only while enabled and is available once the linked black market chapter is.
 */
using System;

public class DailyQuestOpenBlackMarket : DailyQuest
{
    public LevelsSequence blackMarket;
    public Money.Type blackPackType = Money.Type.Premium;

    public override bool isAvailable
    {
        get { return blackMarket.ChapterIsAvailable(true); }
    }

    private void OnEnable()
    {
        EventsServer.onOpenBlackMarketBox += OnBuyBlackMarketBox;
    }

    private void OnDisable()
    {
        EventsServer.onOpenBlackMarketBox -= OnBuyBlackMarketBox;
    }

    private void OnBuyBlackMarketBox(BlackMarketPack pack)
    {
        if (pack.priceType == blackPackType)
        {
            AddNumberEvents(pack.count);
        }
    }

    public override void ShowQuestOnMap()
    {
        if (isAvailable)
        {
            ScreenController.instance.PushScreen<BlackMarketScreen>(true, true);
        }
    }
}
