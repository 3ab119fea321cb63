/*
 * Reveal screen for purchased rewards, which the caller assigns before pushing it. On enable, Show
 * runs as a coroutine. It picks the first RewardList with enough capacity, fills its prize boxes
 * and then opens them page by page, one column at a time. It pauses longer when an opened box
 * holds the best grade. isPlaying is true during the reveal; at the end the go-to-upgrade button
 * appears and OnShow fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UpgradeShopShow : IScreen
{
    [Serializable]
    public class RewardList
    {
        public int count;
        public MultiPage pages;
    }

    /// <summary>
    /// Kept out of serialization because UpgradeShop assigns it at runtime before the push.
    /// </summary>
    [NonSerialized]
    public List<Reward> rewards = new List<Reward>();
    public List<RewardList> rewardLists = new List<RewardList>();

    public UIButton gotoUpgradeButton;
    public event System.Action OnShow;

    /// <summary>
    /// Pause between box openings and before each page turn; animTimeFx replaces it when a
    /// best-grade box opens.
    /// </summary>
    float animTime = 0.5f;
    float animTimeFx = 1.0f;
    float pageAnimTime = 0.3f;

    public bool isPlaying { get; protected set; }

    /// <summary>
    /// Pages holding more than oneRowBoxesNum boxes are opened as two rows, two boxes per step.
    /// </summary>
    public int minBoxesNum = 1;
    public int oneRowBoxesNum = 5;

    void Awake()
    {
        gotoUpgradeButton.onClick.Add(
            new EventDelegate(GotoUpgrade));
        gotoUpgradeButton.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        isPlaying = false;
        StartCoroutine(Show());
        // Hidden again after the coroutine starts; Show reveals it only when the reveal ends.
        gotoUpgradeButton.gameObject.SetActive(false);
    }

    void GotoUpgrade()
    {   
        ScreenController.instance.PopScreenTo<GarageMenu>();
               
        // Pops back to the garage menu first, so the upgrade screen is pushed over the garage and
        // not over this screen.
        ScreenController.instance.PushScreen<UpgradeScreen>(true, true);
    }

	IEnumerator Show()
    {
        bool onePrize = rewards.Count == 1;

        rewardLists.ForEach(lst => lst.pages.transform.localScale = Vector3.zero);
        // Takes the first list in inspector order whose count fits. If none fits, every page stays
        // scaled to zero, isPlaying stays false and the button never appears.
        var rewardList = rewardLists.Find(lst => lst.count >= rewards.Count);
        if (rewardList == null) {
            yield break;
        }
        rewardList.pages.transform.localScale = Vector3.one;

        isPlaying = true;

        // Inactive boxes are included so that boxes hidden by an earlier show can be reactivated.
        var boxes = rewardList.pages.GetComponentsInChildren<UndegroundPrizeBox>(true);

        // With a single reward, only the first box is shown and all others are hidden.
        if (onePrize) {
            foreach (var item in boxes) {
                item.gameObject.SetActive(false);
            }
            boxes[0].reward = rewards[0];
            boxes[0].gameObject.SetActive(true);
		} else {
            for (int i = 0; i < boxes.Length; i++) {
                bool must_active = i < rewards.Count;
                if (must_active != boxes[i].gameObject.activeSelf)
                    boxes[i].gameObject.SetActive(must_active);
                if (must_active)
                    boxes[i].reward = rewards[i];
            }
        }
        // Takes the highest grade by enum value; every box holding that grade plays the fx
        // animation.
        var bestGrade = UpgradeData2.UpgradeGrade.Nothing;
        foreach (var reward in rewards) {
            bestGrade = (UpgradeData2.UpgradeGrade)Mathf.Max((int)bestGrade, (int)reward.upgradeGrade);
        }

        rewardList.pages.SetPage(0);

		for (int pageIdx = 0; pageIdx < rewardList.pages.pages.Count; pageIdx++) {

            var page = rewardList.pages.pages[pageIdx];

            if (pageIdx > 0) {
                yield return new WaitForSeconds(animTime);
                rewardList.pages.GotoPage(pageIdx, pageAnimTime);

                while (rewardList.pages.isAnimated) {
                    yield return null;
                }
            }
            var boxesInPage = page.GetComponentsInChildren<UndegroundPrizeBox>(true);
            // Example: with 8 boxes and oneRowBoxesNum of 5, a row holds 4, so step 0 opens boxes
            // 0 and 4. With 5 or fewer boxes, each step opens one box.
            int maxBoxesInRow = boxesInPage.Length;
            if (boxesInPage.Length > oneRowBoxesNum)
            {
                // Mathf.Max keeps a row at no fewer than minBoxesNum boxes.
                maxBoxesInRow = Mathf.Max(minBoxesNum, boxesInPage.Length / 2);
            }
            for (int boxInRow = 0; boxInRow < maxBoxesInRow; boxInRow++) {

                boxesInPage[boxInRow].Open();
                var reward = boxesInPage[boxInRow].reward;
                // A box with no reward never plays the fx animation.
                bool isBest = reward != null ? reward.upgradeGrade == bestGrade : false;
				var ani = boxesInPage[boxInRow].animator;
                ani.SetBool("fxPart", isBest);

                int secondRow = boxInRow + maxBoxesInRow;

                var isBestSecond = false;
				if (boxesInPage.Length > oneRowBoxesNum && boxesInPage.Length > secondRow)
				{
					boxesInPage[secondRow].Open();
                    var secondReward = boxesInPage[secondRow].reward;
                    isBestSecond = secondReward != null ? secondReward.upgradeGrade == bestGrade : false;
                    var secondAni = boxesInPage[secondRow].animator;
                    secondAni.SetBool("fxPart", isBestSecond);
				}

                // The longer pause applies if either box opened in this step holds the best grade.
                yield return new WaitForSeconds(isBest || isBestSecond ? animTimeFx : animTime);
            }
        }

        isPlaying = false;

        gotoUpgradeButton.gameObject.SetActive(true);
        if (OnShow != null) {
            OnShow();
        }
    }
}
