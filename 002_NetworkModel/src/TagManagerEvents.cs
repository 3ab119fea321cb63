/*
 * Sends analytics tag events based on which screen is showing. Each entry in `tagEventsLst` links
 * a screen type to an event name. That name is a fixed string, a format string, a tournament name,
 * a list of page names or a static method chosen at check time. `Update` watches for a new
 * `ScreenController` and hooks `OnScreenChange` into its screen-stack event. On each change, every
 * entry listed for the exact type of the current screen is checked against that screen's
 * GameObject. The name methods read game state and return null when no named case applies.
 * `LogScreen` separately sends a screen name to both TagManager and Firebase.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;
using static JcConnectionHelper;

public class TagManagerEvents : SingletonMonoBehaviour<TagManagerEvents> {
    /// <summary>
    /// Entries for the same screen type are checked in list order. `MapScreen` has six entries that
    /// differ only by race mode, and `GSOptionsScreen` has two that differ by object name. The
    /// "{0}" in the map names is a format slot filled by `TagEventMapPinData`.
    /// </summary>
    private List<TagEventData> tagEventsLst = new List<TagEventData>{
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.Story, eventName = new TagEventNameVal( "map_race_city{0}_history" )},
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.DailyRaces, eventName = new TagEventNameVal( "map_race_city{0}_daily_race" )},
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.Underground, eventName = new TagEventNameVal( "map_race_city{0}_tournament_tricolor" )},
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.Division, eventName = new TagEventNameVal( "map_race_city{0}_division" )},
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.ProStreet, eventName = new TagEventNameVal( "map_race_city{0}_professional_race" )},
        new TagEventMapPinData{ screenType = typeof(MapScreen), raceMode = LevelsSequence.RaceEventMode.StreetRaces, eventName = new TagEventNameVal( "map_race_city{0}_street_race" )},

        new TagEventData {
            screenType = typeof(ResultScreen),
            eventName = new TagEventNameFunc( GetEventNameResultScreen )
        },

        new TagEventData {
            screenType = typeof(UpgradeScreen),
            eventName = new TagEventNameVal( "garage_car_performance_mode" ),
        },
        new TagEventData {
            screenType = typeof(WorkshopScreen),
            eventName = new TagEventNameFunc( GetEventNameWorkshop ),
        },
        new TagEventData {
            screenType = typeof(GasPopup),
            eventName = new TagEventNameFunc( GetEventNameGasStation ),
        },
        new TagEventData {
            screenType = typeof(DailyQuestScreen),
            eventName = new TagEventNameFunc( GetEventNameDailyQuest ),
        },
        new TagEventData{
            screenType = typeof(BlackMarketScreen),
            eventName = new TagEventNameVal( "bm_items_available_for_purchase" ),
        },
        new TagEventData {
            screenType = typeof(BlackMarketRewardScreen),
            eventName = new TagEventNameVal( "bm_open_box" ),
         },
        new TagEventData {
            screenType = typeof(GoToBank),
            eventName = new TagEventNameFunc( GetEventNameGoToBank ),
        },
        new TagEventMultiPageData{
          screenType = typeof(BankScreen),
          eventNames = new List<string>{ "bank_buy_soft_money_sets", "bank_buy_hard_money_sets"},
        },
        new TagEventData{
          screenType = typeof(UpgradeCarLurePopup),
          eventName = new TagEventNameFunc( GetEventNameCarLure ),
        },
        new TagEventData{
            screenType = typeof(GarageMenu),
            eventName = new TagEventNameVal( "garage_common_form_car_view" ),
        },
        new TagEventData{
            screenType = typeof(CarViewMenu),
            eventName = new TagEventNameVal( "garage_common_form_car_view_rotation" ),
        },
        new TagEventData {
            screenType = typeof(GSChangeAccountScreen),
            eventName = new TagEventNameFunc( GetEventNameAccountScreen ),
        },
        new TagEventData {
            screenType = typeof(DialogBox),
            eventName = new TagEventNameFunc( GetEventNameQuestionChangeAccount ),
        },
        new TagEventObjectData {
            screenType = typeof(GSOptionsScreen),
            objectName= "account_group",
            eventName = new TagEventNameFunc( GetEventNameOptionsAccount ),
        },
        new TagEventObjectData {
            screenType = typeof(GSOptionsScreen),
            objectName= "settings_group",
            eventName = new TagEventNameVal( "garage_sm" ),
        },
        new TagEventData {
            screenType = typeof(MailScreen),
            eventName = new TagEventNameVal( "garage_mail" ),
        },
        new TagEventData {
            screenType = typeof(CarListScreen),
            eventName = new TagEventNameVal( "garage_my_car_mode_machine_select" ),
        },
        new TagEventData {
            screenType = typeof(ShopMenu),
            eventName = new TagEventNameVal( "garage_shope_mode_buying_car_sm" ),
        },
        new TagEventData {
            screenType = typeof(GetRaceTypeCarScreen),
            eventName = new TagEventNameVal( "after_buying_car" ),
        },
        new TagEventData {
            screenType = typeof(CustomizationWheelsScreen),
            eventName = new TagEventNameVal( "garage_custom_mode_disk_select" ),
        },
        new TagEventData {
            screenType = typeof(CustomizationCustomScreen),
            eventName = new TagEventNameVal( "garage_custom_mode_painting_select" ),
        },
        new TagEventData {
            screenType = typeof(CustomizationStockScreen),
            eventName = new TagEventNameVal( "garage_custom_mode_base_painting_select" ),
        },
        new TagEventData {
            screenType = typeof(CustomizationDecalsScreen),
            eventName = new TagEventNameVal( "garage_custom_mode_vinyl_addition" ),
        },
        new TagEventData{
            screenType = typeof(LocalMultiplayerMainScreen),
            eventName = new TagEventNameVal( "garage_lmm_setting_game" ),
        },
        new TagEventData{
            screenType = typeof(LocalMultiplayerSelectCarScreen),
            eventName = new TagEventNameVal( "garage_lmm_every_gamer_side_before_g" ),
        },
        new TagEventData {
            screenType = typeof(ChampionshipAnnounceScreen),
            eventName = new TagEventTournamentNameVal( "ttt_announce_tourn_with_weekly_prize" ),
        },
        new TagEventData {
            screenType = typeof(UndergroundScreen),
            eventName = new TagEventTournamentNameVal( "ttt_stage_tournament_6_race" ),
        },
        new TagEventData {
            screenType = typeof(ChampionshipPrizesScreen),
            eventName = new TagEventTournamentNameVal( "ttt_prize_table" ),
        },
        new TagEventData {
            screenType = typeof(GSChampionshipEndScreen),
            eventName = new TagEventNameFunc( GetEventNameChampionshipEnd ),
        },
        new TagEventData {
            screenType = typeof(UndergroundPrizeScreen),
            eventName = new TagEventTournamentNameVal( "ttt_sc_choose_prize_aft_succes_finish" ),
        },
        new TagEventData {
            screenType = typeof(GSUndergroundWinScreen),
            eventName = new TagEventTournamentNameVal( "ttt_one_stage_finish" ),
        },
        new TagEventData{
            screenType = typeof(ChampionshipRuleStrScreen),
            eventName = new TagEventTournamentNameVal( "ttt_help" ),
        },
        new TagEventData {
            screenType = typeof(ChampionshipRulesScreen),
            eventName = new TagEventTournamentNameVal( "ttt_description_prizes" ),
        },
        new TagEventData {
            screenType = typeof(GSLotteryInfoScreen),
            eventName = new TagEventTournamentNameVal( "ttt_raffle_prizes" ),
        },
        new TagEventData {
            screenType = typeof(GSResultTableScreen),
            eventName = new TagEventTournamentNameVal( "ttt_results_table" ),
        },
        new TagEventData {
            screenType = typeof(UndergroundVsScreen),
            eventName = new TagEventTournamentNameVal( "ttt_vs_screen" ),
        },
        new TagEventData {
            screenType = typeof(UndergroundExit),
            eventName = new TagEventTournamentNameVal( "ttt_exit_from_stage" ),
        },
        new TagEventData {
            screenType = typeof(UndergroundBoosterScreen),
            eventName = new TagEventTournamentNameVal( "ttt_buster_before_game" ),
        },
        new TagEventData {
            screenType = typeof(GSVPScreen),
            eventName = new TagEventTournamentNameVal( "ttt_victory_points" ),
        },
        new TagEventData {
            screenType = typeof(FalseStartScreen),
            eventName = new TagEventTournamentNameVal( "ttt_false_start" ),
        },
        new TagEventData {
            screenType = typeof(GSConfirmMailScreen),
            eventName = new TagEventNameVal( "confirm_mail" ),
        },
    };

    /// <summary>
    /// Stays null until the property below first builds it.
    /// </summary>
    Dictionary< Type, List< TagEventData > > _tagEventsDict;

    /// <summary>
    /// Built once, on first use, by grouping `tagEventsLst` by screen type and keeping list order.
    /// Later changes to `tagEventsLst` are not picked up.
    /// </summary>
    Dictionary< Type, List< TagEventData > > tagEventsDict {
        get {
            if ( _tagEventsDict == null ) {
                _tagEventsDict = new Dictionary<Type, List<TagEventData>>();
                foreach ( var data in tagEventsLst ) {
                    if ( !_tagEventsDict.ContainsKey( data.screenType )){
                        _tagEventsDict.Add( data.screenType, new List<TagEventData>() );
                    }
                    _tagEventsDict[ data.screenType ].Add( data );
                }
            }
            return _tagEventsDict;
        }
    }

    /// <summary>
    /// Remembers which controller was last seen, so subscription happens only when the instance
    /// changes.
    /// </summary>
    private ScreenController lastScreenController;
    /// <summary>
    /// A single instance is reused so that the `Contains` check on the controller's list finds it,
    /// and the handler is not added twice.
    /// </summary>
    private EventDelegate handler;

    void Awake() {
        handler =  new EventDelegate( OnScreenChange );
    }

    /// <summary>
    /// Polls each frame for a new `ScreenController` instance. When one appears, the handler is
    /// added and `OnScreenChange` runs right away, so the screen already showing also gets its
    /// events. A null or destroyed controller is recorded and nothing else happens.
    /// </summary>
    void Update() {
        if ( ScreenController.instance != lastScreenController ) {
            lastScreenController = ScreenController.instance;
            if ( lastScreenController ) {
                if ( !lastScreenController.onScreenStackChanged.Contains( handler )) {
                    lastScreenController.onScreenStackChanged.Add( handler );
                }
                OnScreenChange();
            }
        }
    }

    /// <summary>
    /// Exceptions from `Check` or from a name method are logged, not thrown. An exception stops the
    /// `ForEach`, so the remaining entries for that screen are skipped for this change.
    /// </summary>
    private void OnScreenChange() {
        try {
            var lastScreen = ScreenController.instance.current;
            // Unity's object test counts a destroyed screen as absent. The lookup uses the exact
            // runtime type, so a subclass of a listed screen does not match.
            if ( lastScreen && tagEventsDict.ContainsKey( lastScreen.GetType() )) {
                // The screen is cast to `Component` to reach its GameObject.
                tagEventsDict[ lastScreen.GetType() ].ForEach( a => a.Check( ((Component)lastScreen).gameObject ));
            }
        } catch ( Exception e ) {
            Debug.LogError( e );
        }
    }

    /// <summary>
    /// Null or empty names are ignored. For "garage", TagManager gets "sc_garage" and Firebase gets
    /// an "openScreen" event whose "screenName" parameter is "garage".
    /// </summary>
    public static void LogScreen( string screenName ) {
        if ( !string.IsNullOrEmpty( screenName )) {
            Debug.Log( "LogScreen " + screenName );
            TagManager.PushEvent( "sc_" + screenName );
            FirebaseAnalytics.LogEvent("openScreen", "screenName", screenName);
        }
    }

    /// <summary>
    /// Gives a name only when the current offer is an `OfferUpgradeCarLure`. If the mission has no
    /// sequence set, its parents are searched for one. Chapter 3 gives "special_offers_city3".
    /// Every other case gives null.
    /// </summary>
    static string GetEventNameCarLure() {
        if ( OfferManager.instance ) {
            var offer = OfferManager.instance.currentOffer as OfferUpgradeCarLure;
            if ( offer ) {
                var m = offer.mission;
                var s = m.levelsSequence ?? ObjectExtensions.GetComponentInParent<LevelsSequence>( m.gameObject );
                if ( s ) {
                    return "special_offers_city" + s.chapter;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Counts only real races that are not test races and do not ignore stats. A race is won when
    /// the first entry in the driver stats is the player. During a started championship with a
    /// current tournament, the name depends on win or loss and on owned boosters. Otherwise it is a
    /// plain win or defeat name, and outside a counted race it is null.
    /// </summary>
    private static string GetEventNameResultScreen() {
        if ( RaceStats.Instance && Race.IsRace() && !Race.IsTestRace() && !Race.IgnoreStats()) {
            var stats = RaceStats.Instance.GetDriversStats();
            bool raceWin = stats.Count > 0 && stats[ 0 ].isPlayer;
            if ( Tournament.current && Championship.Instance && Championship.Instance.Started ) {
                if ( raceWin ) {
                    var boosters = Tournament.current.boosters.Owned();
                    if ( boosters.Count > 0 )
                        return "ttt_stage_results_with_buster";
                    else
                        return "ttt_stage_results_without_buster";
                }
                return "ttt_finish_lost";
            }
            return raceWin ? "results_win_race" : "results_defeat_race";
        }
        return null;
    }

    /// <summary>
    /// The name depends on whether the workshop screen's `workShop` is set.
    /// </summary>
    private static string GetEventNameWorkshop() {
        return ScreenController.instance.GetScreen< WorkshopScreen >( true ).workShop != null
            ?
                "workroom_improve_upgrade"
            :
                "workroom_no_details";
    }

    /// <summary>
    /// `ChampWin` and `LotteryWin` have their own names, and every other state falls through to the
    /// lost name.
    /// </summary>
    private static string GetEventNameChampionshipEnd() {
        var screen = ScreenController.instance.GetScreen<GSChampionshipEndScreen>( true );
        var state = screen.GetCurrentState();
        if ( state == GSChampionshipEndScreen.ScreenState.ChampWin ) {
            return "ttt_finish_win_prize_place";
        }
        if ( state == GSChampionshipEndScreen.ScreenState.LotteryWin ) {
            return "ttt_finish_win";
        }
        return "finish_tournament_lost";
    }
    /// <summary>
    /// A temporary login gives the selection name, and any other login gives the permanent-account
    /// name.
    /// </summary>
    private static string GetEventNameOptionsAccount() {
        return  JcConnectionHelper.JcLogin.IsTempLogin()
                    ?
                        "garage_sm_account_selection"
                    :
                        "garage_sm_as_created_perm_account";
    }
    /// <summary>
    /// One completed quest is enough to choose the accomplished name.
    /// </summary>
    private static string GetEventNameDailyQuest() {
        var quests = DailyQuestManager.instance.quests;
        if ( quests.Find( a => a.IsCompleted() ) != null )
            return "quest_daily_mission_accomplished";
        return "quest_daily";
    }
    /// <summary>
    /// Full is checked first, so a tank that reports both full and empty counts as full. When
    /// neither flag is set, the "not_full" name is returned.
    /// </summary>
    private static string GetEventNameGasStation() {
        var data = InfoCarData.instance.gasData;
        if ( data.isFull )
            return "gas_statio_tank_full";
        if ( !data.isEmpty )
            return "gas_statio_tank_not_full";
        return "gas_statio_tank_empty";
    }
    /// <summary>
    /// Names the event only when the previous screen is exactly a `BlackMarketScreen` or a
    /// `ShopMenu`, and returns null otherwise.
    /// </summary>
    private static string GetEventNameGoToBank() {
        var prev = ScreenController.instance.previous;
        if ( prev && ( prev.GetType() == typeof(BlackMarketScreen) || prev.GetType() == typeof(ShopMenu) )) {
            return "bm_shop_enough_money_trans_to_bank";
        }
        return null;
    }
    /// <summary>
    /// Reads the static mode on `GSChangeAccountScreen`, not the screen instance.
    /// </summary>
    private static string GetEventNameAccountScreen() {
        if ( GSChangeAccountScreen.currentMode == GSChangeAccountScreenMode.ChangeAccount )
            return "account_change_account";
        return "account_creation_fill_data";
    }
    /// <summary>
    /// Every `DialogBox` reaches this method, but only a `ChangeAccount` question gives a name. If
    /// the `as` cast fails, the result is null.
    /// </summary>
    private static string GetEventNameQuestionChangeAccount() {
        var box = ScreenController.instance.current as DialogBox;
        if ( box != null && box.questionType == DialogBox.QuestionType.ChangeAccount ) {
            return "garage_sm_as_attention_change_account";
        }
        return null;
    }
}
