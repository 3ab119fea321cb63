/*
 * Keeps one persistent registry of achievements, forwards game events to those that implement the
 * matching interface, and reports completed achievements whenever settings are saved. Static
 * wrappers let callers raise events without first checking for the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllAchievements : MonoBehaviour
{
    public static AllAchievements instance { get; protected set; }
    private List<Achiev> achievements = new List<Achiev>();

    void Awake()
    {
        // Any later copy destroys its own GameObject and returns, so the first instance keeps its
        // registered list and the static reference.
        if (instance) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddAchiev(Achiev achiev)
    {
        // The Contains check makes registering the same achievement twice harmless, so each event
        // and report reaches it once.
        if (!achievements.Contains(achiev))
            achievements.Add(achiev);
    }

    void Start()
    {
        Settings.Instance.OnSave += CheckAchievements;
    }

    void OnDestroy()
    {
        // Unsubscribing stops the save event from calling back into a destroyed object.
        if (Settings.Instance)
            Settings.Instance.OnSave -= CheckAchievements;
    }

    void CheckAchievements()
    {
        Debug.Log("CheckAchievements");
        var updatedAchievements = new Dictionary<string, float>();

        foreach (var achiev in achievements)
        {
            // Progress is clamped to 0..1 and only a full 1 counts: 0.99 yields 0, while 1.3
            // clamps to 1 and yields 100.
            var progress = Mathf.Clamp01(achiev.Progress()) >= 1 ? 100 : 0f;
            if (achiev.id == String.Empty)
            {
                Debug.LogError((achiev.name) + " bad id!");
                continue;
            }
            // Incomplete achievements are left out, so SocialHelper receives only ids scored 100;
            // a duplicate id would make Add throw.
            if (progress > 0)
                updatedAchievements.Add(achiev.id, progress);
        }

        if (SocialHelper.instance)
            SocialHelper.instance.UpdateAchievements(updatedAchievements);
    }

    protected void _OnSpendMoney(Money price, Money.SpendType spendType)
    {
        foreach (var achiev in achievements)
        {
            if (achiev is IAchievSpendMoney)
            {
                (achiev as IAchievSpendMoney).OnSpendMoney(price, spendType);
            }
        }
    }

    protected void _OnRaceStart()
    {
        foreach (var achiev in achievements)
        {
            if (achiev is IAchievRace)
            {
                (achiev as IAchievRace).OnRaceStart();
            }
        }
    }

    protected void _OnRaceDestroy()
    {
        foreach (var achiev in achievements)
        {
            if (achiev is IAchievRace)
            {
                (achiev as IAchievRace).OnRaceDestroy();
            }
        }
    }

    #region static

    /// <summary>
    /// When no instance exists, the event is dropped.
    /// </summary>
    public static void OnSpendMoney(Money price, Money.SpendType spendType)
    {
        if (instance)
        {
            instance._OnSpendMoney(price, spendType);
        }
    }

    public static void OnRaceStart()
    {
        if (instance)
        {
            instance._OnRaceStart();
        }
    }

    public static void OnRaceDestroy()
    {
        if (instance)
        {
            instance._OnRaceDestroy();
        }
    }

    #endregion
}
