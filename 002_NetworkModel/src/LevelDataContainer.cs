/*
 * A persistent singleton holding the LevelsSequence assets, used to find a LevelData by its object
 * name across all of them.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelDataContainer : SingletonMonoBehaviour<LevelDataContainer>
{
    [SerializeField]
    private LevelsSequence[] levelSequences;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Searches linearly and skips null entries. The break leaves only the inner loop, so if a name
    /// appears in several sequences, the last match wins. Returns null when no level matches.
    /// </summary>
    private LevelData GetLevelDataByName_impl(string levelDataName)
    {
        LevelData levelData = null;

        for (int p = 0; p < levelSequences.Length; p++)
        {
            LevelsSequence seq = levelSequences[p];
            for (int i = 0; i < seq.levelsSequence.Count; i++)
            {
                LevelData currentLevelData = seq.levelsSequence[i];

                if (currentLevelData != null && currentLevelData.name == levelDataName)
                {
                    levelData = currentLevelData;
                    break;
                }
            }
        }

        return levelData;
    }

    public static LevelData GetLevelDataByName(string levelDataName)
    {
        return instance.GetLevelDataByName_impl(levelDataName);
    }
}
