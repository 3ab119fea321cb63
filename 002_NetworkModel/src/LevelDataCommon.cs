/*
 * A persistent singleton holding, for each race length, the time window (from, to) that
 * GetRaceDifficulty adds to the player's time. Awake gathers the windows into one array in fixed
 * order: three drag distances, then seven slalom entries. Get maps a level to its window.
 */
using System;
using UnityEngine;

public class LevelDataCommon : MonoBehaviour
{
    [Serializable]
    public class DifficultyInfo
    {
        public float from;
        public float to;

        public DifficultyInfo(float f, float t)
        {
            from = f;
            to = t;
        }
    }

    /// <summary>
    /// Set by the first instance to wake. Later instances keep it unchanged but still build their
    /// own diffs array.
    /// </summary>
    private static LevelDataCommon _instance;
    public static LevelDataCommon Instance { get { return _instance; } }


    /// <summary>
    /// Drag window, (-0.05, 0.15) added to the player's time.
    /// </summary>
    public DifficultyInfo drag_1 = new DifficultyInfo(-1f / 20f, 3f / 20f);

    public DifficultyInfo drag_1_2 = new DifficultyInfo(-1f / 20f, 3f / 20f);

    public DifficultyInfo drag_1_4 = new DifficultyInfo(-1f / 20f, 3f / 20f);

    /// <summary>
    /// Slalom window, (0, 0.25) added to the player's time.
    /// </summary>
    public DifficultyInfo slalom_1 = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom_2 = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom_3 = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom_4 = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom_5 = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom2rw = new DifficultyInfo(0f, 1f / 4f);

    public DifficultyInfo slalom3_flat = new DifficultyInfo(0f, 1f / 4f);

    /// <summary>
    /// Returned for race types other than Drag and Slalom.
    /// </summary>
    public DifficultyInfo Default = new DifficultyInfo(0f, 1f / 4f);

    DifficultyInfo[] diffs;

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(_instance);
        }

        // Order matters. Indices 0 to 2 match DragDistance values. Slalom indexes this same array
        // with RaceDistance, so RaceDistance 3 to 9 maps to slalom_1 through slalom3_flat.
        diffs = new[]
        {
            drag_1, drag_1_2, drag_1_4,
            slalom_1, slalom_2, slalom_3, slalom_4, slalom_5, slalom2rw, slalom3_flat
        };
    }

    public DifficultyInfo Get(LevelData l)
    {
        switch (l.raceType)
        {
            case LevelData.RaceType.Drag:
                return diffs[(int)l.dragDistance];
            case LevelData.RaceType.Slalom:
                return diffs[l.RaceDistance];
            default:
                return Default;               
        }
    }

    /// <summary>
    /// Uses t as an absolute index into diffs for both Drag and Slalom, so slalom callers must add
    /// the offset of 3.
    /// </summary>
    public DifficultyInfo Get(LevelData.RaceType type, int t)
    {
        switch (type)
        {
            case LevelData.RaceType.Drag:
                return diffs[t];
            case LevelData.RaceType.Slalom:
                return diffs[t];
            default:
                return Default;
        }
    }

}
