/*
 * Shows lottery standings and sells tournament tickets. OnPush shows loading and requests lottery
 * data, from GroupTournament when leagues are enabled and from Championship otherwise. The
 * matching Repaint overload fills race counts, win chance and prize cash, then hides loading.
 * Ticket prices are read from boosterData in Awake. Each buy button spends premium currency and
 * sends the ticket count, or opens the bank if spending fails.
 */
using System;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class GSLotteryInfoScreen: IScreen {
    [SerializeField] private UILabel descriptionLabel;

    [Space(10)]
    [SerializeField] private UILabel myRaceCountLabel;

    [SerializeField] private UILabel allRaceCountLabel;
    
    [Space(10)]
    [SerializeField] private UILabel chancePercentLabel;

    [SerializeField] private UILabel cashLabel;
    
    [Header("BuyButton")]
    [SerializeField]
    private UILabel ticket1PriceLabel;

    [SerializeField]
    private UIButton ticket1BuyButton;

    [Space(10)]
    [SerializeField]
    private UILabel ticketPackPriceLabel;

    [SerializeField]
    private UIButton ticketPackBuyButton;
    
    [Space(10)]
    [SerializeField] private GameObject rewardRoot;
    [SerializeField] private GameObject pretendRoot;
    
    [Space(10)] 
    [SerializeField] private GameObject loadingRoot;

    private Money ticket1Price;
    private Money ticketPackPrice;
    private string descriptionFormat;

    private void Awake() {
        UpgradeData2.CheckLoaded();
        // Both prices are premium-only Money values read from the TournamentTTVTicket booster
        // entry. The labels show only the premium amount.
        ticket1Price = new Money(0, (double)UpgradeData2.boosterData.GetValue("TournamentTTVTicket", "PremiumPrice4Single"));
        ticket1PriceLabel.text = ticket1Price.premium.ToString();
        ticketPackPrice = new Money(0, (double) UpgradeData2.boosterData.GetValue("TournamentTTVTicket", "PremiumPrice")); 
        ticketPackPriceLabel.text = ticketPackPrice.premium.ToString();

        ticket1BuyButton.onClick.Add(new EventDelegate(() => BuyTickets(ticket1Price, Money.SpendType.TournamentTTVTicketOne, 1)));
        // The pack button grants 10 tickets for the pack price; the single button grants 1.
        ticketPackBuyButton.onClick.Add(new EventDelegate(() => BuyTickets(ticketPackPrice, Money.SpendType.TournamentTTVTicketPack,10)));
        
        // The label's authored text becomes the format string, so it must be read before any
        // Repaint overwrites the label. Its {0} receives the prize cash.
        descriptionFormat = descriptionLabel.text;
        
        Clear();
    }

    void BuyTickets(Money money, Money.SpendType type, int tickets) {
        // SpendIt picks the path. On success the tickets are sent and the profile saved before the
        // screen pops. On failure the bank opens with the price that was needed.
        if (money.SpendIt(type)) {
            Championship.Instance.SendAddTickets(tickets);   
            Settings.Instance.SaveProfile();
            ScreenController.instance.PopScreen();
        } else {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.TournamentTTVTicket, money);
        }
    }

    public override void OnPush() {
        base.OnPush();
        sendRequest();
    }

    void sendRequest() {
        Loading(true);
        // Both branches end in a Repaint overload, and every path through Repaint turns loading
        // off.
        if(LeaguesManager.featureEnabled)
            StartCoroutine(GroupTournament.instance.LotteryRequest(Repaint));
        else Championship.Instance.GetLotteryInfo(Repaint);
    }

    void Repaint(LotteryResponse response) {
        if (response == null) {
            Debug.LogError("LotteryResponse is null!");
            Clear();
            Loading(false);
            return;
        }

        // Ranks 0 to 3 inclusive count as winning only while isRated. Winners see pretendRoot;
        // everyone else sees rewardRoot.
        bool isWinners = Championship.Instance.isRated && response.Rank >= 0 && response.Rank <= 3;
        pretendRoot.SetActive(isWinners);
        rewardRoot.SetActive(!isWinners);

        myRaceCountLabel.text = response.RaceCount.ToString();
        allRaceCountLabel.text = response.RaceTotalCount.ToString();

        // WinChance is a fraction: 0.1234 becomes 12.34 and is shown as "12.34%".
        var chancePercent = response.WinChance * 100;
        chancePercentLabel.text = chancePercent.ToString("0.00") + "%";
        cashLabel.text = Money.ToStringCommon(response.RealCash) + "рублей";

        descriptionLabel.text = String.Format(descriptionFormat, Money.ToStringCommon(response.RealCash));

        Loading(false);

    }

    void Repaint(com.cyrevex.dragracing.protocol.grouptournament.GroupTournamentLotteryResponse response) {
        if (response == null) {
            Debug.LogError("LotteryResponse is null!");
            Clear();
            Loading(false);
            return;
        }

        // Same layout as the championship overload, except a winning rank only counts while
        // LeaguesManager has a current entry.
        bool isWinners = LeaguesManager.instance.current != null && response.Rank >= 0 && response.Rank <= 3;
        pretendRoot.SetActive(isWinners);
        rewardRoot.SetActive(!isWinners);

        myRaceCountLabel.text = response.RaceCount.ToString();
        allRaceCountLabel.text = response.RaceTotalCount.ToString();

        var chancePercent = response.WinChance * 100;
        chancePercentLabel.text = chancePercent.ToString("0.00") + "%";
        cashLabel.text = Money.ToStringCommon(response.RealCash) + "рублей";

        descriptionLabel.text = string.Format(descriptionFormat, Money.ToStringCommon(response.RealCash));

        Loading(false);
    }

    private void Loading(bool state) {
        loadingRoot.SetActive(state);
    }

    /// <summary>
    /// Resets counters and cash to zero text. The description label and the two root objects are
    /// left as they were.
    /// </summary>
    private void Clear() {
        myRaceCountLabel.text = "0";
        allRaceCountLabel.text = "0";
        chancePercentLabel.text = "0";
        cashLabel.text = "0 рублей";
    }
}
