/// <summary>
/// Adds a TvOS mediator component to the screen's GameObject, chosen by the screen's runtime type,
/// and initialises it with the screen and the input controller. The types are tested in the order
/// written and the first match wins, so a derived screen type placed after its base type would get
/// the base type's mediator. A screen that matches none of them gets a plain TvOSScreenMediator.
/// Each call adds a new component, so calling it twice for the same screen leaves two mediators on
/// it, each initialised.
/// </summary>
public static class TvOSInputScreenMediatorFactory
{
	public static void CreateMediatorForScreen(IScreen screen, TvOSInputController inputController)
	{
		TvOSScreenMediator mediator = null;

		if (screen is MapScreen)
		{
			mediator = AddMediatorToScreen<TvOSMapScreenMediator>(screen);
		}
		else if (screen is UpgradeScreen)
		{
			mediator = AddMediatorToScreen<TvOSUpgradeScreenMediator>(screen);
		}
		else if (screen is CarListScreen)
		{
			mediator = AddMediatorToScreen<TvOSCarListScreenMediator>(screen);
		}
		else if (screen is WorkshopScreen)
		{
			mediator = AddMediatorToScreen<TvOSWorkshopMediator>(screen);
		}
		else if (screen is UndergroundScreen)
		{
			mediator = AddMediatorToScreen<TvOSUndergroundScreenMediator>(screen);
		}
		else if (screen is ResultScreen)
		{
			mediator = AddMediatorToScreen<TvOSResultScreenMediator>(screen);
		}
		else if (screen is LadderInit)
		{
			mediator = AddMediatorToScreen<TvOSLadderMediator>(screen);
		}
        else if (screen is NewFameLevel)
        {
            mediator = AddMediatorToScreen<TvOSNewFameLevelMediator>(screen);
        }
        else if (screen is CustomizationDecalsScreen)
        {
            mediator = AddMediatorToScreen<TvOSDecalScreenMediator>(screen);
        }
        else if (screen is UndergroundPrizeScreen)
        {
            mediator = AddMediatorToScreen<TvOSUndergroundPrizeScreenMediator>(screen);

        }
        else if (screen is BankScreen)
        {
            mediator = AddMediatorToScreen<TvOSBankScreenMediator>(screen);
        }
        else if (screen is BlackMarketRewardScreen)
        {
            mediator = AddMediatorToScreen<TvOSBlackMarketRewardMediator>(screen);

        }
        else if (screen is BlackMarketScreen)
        {
            mediator = AddMediatorToScreen<TvOSBlackMarketMediator>(screen);
        }
        else if (screen is SaveDataConflictScreen)
        {
            mediator = AddMediatorToScreen<TvOSSaveDataConflictMediator>(screen);
        }
        else if (screen is LocalMultiplayerSelectCarScreen)
        {
            mediator = AddMediatorToScreen<TvOSLocalMultiplayerSelectCarMediator>(screen);
        }
        else if (screen is LocalMultiplayerResultScreen)
        {
            mediator = AddMediatorToScreen<TvOSLocalMultiplayerResultScreenMediator>(screen);
        }
        else if (screen is UpgradeShopShow)
        {
            mediator = AddMediatorToScreen<TvOSUpgradeShopShowMediator>(screen);
        }
        else if (screen is DailyQuestScreen)
        {
            mediator = AddMediatorToScreen<TvOSDailyQuestScreenMediator>(screen);
        }
        else if (screen is CustomizationWheelsScreen)
        {
            mediator = AddMediatorToScreen<TvOSCustomizationWheelsMediator>(screen);
        }
        else if (screen is GSOnScreenKeyboard)
        {
            mediator = AddMediatorToScreen<TvOSKeyboardMediator>(screen);
        }
        else
        {
            mediator = AddMediatorToScreen<TvOSScreenMediator>(screen);
        }

		mediator.Init(screen, inputController);
	}

	private static T AddMediatorToScreen<T>(IScreen screen) where T : TvOSScreenMediator
	{
		return screen.gameObject.AddComponent<T>();
	}
}
