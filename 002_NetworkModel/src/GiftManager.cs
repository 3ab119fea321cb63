/*
 * Persistent singleton that shows a gift once. A gift set through SetupGifts must allow the
 * current platform, and its id hash must not already be in the saved applied list or pending. A
 * coroutine then waits until the garage or map screen is on top and opens the gift screen.
 * TakeRewards applies the rewards and saves the hash in the profile, so the gift is not shown
 * again.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Collections;
using com.selsario.services;

public class GiftManager : SingletonMonoBehaviour<GiftManager>
{
    private static readonly WaitForSeconds wait1Sec = new WaitForSeconds(1f);

    private static Gift gift;

    /// <summary>
    /// Hash of the gift whose screen is already scheduled, so a repeated call before TakeRewards
    /// does not start a second coroutine.
    /// </summary>
    private int? pendingGiftHash;

    /// <summary>
    /// Always returns Android, so only gifts with no platform list or a list that includes Android
    /// pass the filter.
    /// </summary>
    private Platform CurrectPlatform()
    {
        return Platform.Android;
    }

    protected override void Start()
    {
        base.Start();

        DontDestroyOnLoad(this);
        TryingToShowScreen();
    }

    public static void SetupGifts(Gift g)
    {
        gift = g;
    }

    public void TryingToShowScreen()
    {
        if (gift == null)
        {
            return;
        }

        //Фильтрация с учетом платформы
        if (gift.Platforms == null || 
            gift.Platforms.Count == 0 ||
            gift.Platforms.Contains(CurrectPlatform()))
        {
            var hashList = Settings.Instance.profile.ProgressEvents.AddedGiftsHashList;
			if (hashList == null)
			{
				hashList = new List<int>();
				Settings.Instance.profile.ProgressEvents.AddedGiftsHashList = hashList;
			}
			// A gift is identified by the hash of GiftId, so two ids with equal hashes count as
			// the same gift.
			var hash = gift.GiftId.GetHashCode();
            if (hashList.Contains(hash) || pendingGiftHash == hash)
            {
                //Значит подарок уже был отоббражен и применен.
                return;
            }
            //Значит подарка нет в списке примененных подарков
            pendingGiftHash = hash;
            StartCoroutine(ApplyAndWaitAppropriateTimeToShowScreen(gift));
        }
        else
        {
            //Значит подарок не подходит по платформам.
            return;
        }
    }

    /// <summary>
    /// Rewards are built from the static gift field, not the parameter. After a one-second pause,
    /// it checks every frame for the screen controller, then once a second until the garage or map
    /// screen is on top.
    /// </summary>
    private IEnumerator ApplyAndWaitAppropriateTimeToShowScreen(Gift g)
    {
		List<Reward> rewards = gift.Items.Select(Reward.FromGift).ToList();

        //Ждем пока применяются внутриигровые бонусы.
        yield return wait1Sec;

        while (ScreenController.instance == null)
        {
            ///Ждем пока загрузится instance ScreenController
            yield return null;
        }
        while (!ScreenController.instance.IsTop<GarageMenu>() && !ScreenController.instance.IsTop<MapScreen>())
        {
            ///Ждем пока откроется нужный нам экран
            yield return wait1Sec;
        }
        GiftScreen.Open(rewards, gift.Comment);
    }

    /// <summary>
    /// Rewards are applied before the gift null check. The gift hash is then added to the profile
    /// and saved only if it is not already listed.
    /// </summary>
    public void TakeRewards(List<Reward> rewards)
    {
		rewards.ForEach(x => x.Apply());
        var hashList = Settings.Instance.profile.ProgressEvents.AddedGiftsHashList;
        if (gift == null)
        {
            return;
        }
        var hash = gift.GiftId.GetHashCode();
        if (hashList.Contains(hash))
        {
            return;
        }
        hashList.Add(hash);
        Settings.Instance.SaveProfile();
    }
}
