/*
 * On Awake, instantiates the music prefab listed for the current level's race type, or for Drag
 * when there is no level data. If nothing is instantiated, because no entry matched or the
 * matching entry has no prefab, it enables the MusicController on this object instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicSelector : MonoBehaviour
{

    [System.Serializable]
    public class MusicPrefab
    {
        public LevelData.RaceType raceLevel;
        public GameObject musicToLoad;
    }

    public List<MusicPrefab> prefabs;

    // Use this for initialization
    void Awake()
    {
        LevelData.RaceType raceLevel = LevelData.RaceType.Drag;
        if (Settings.Instance.levelData)
        {
            raceLevel = Settings.Instance.levelData.raceType;
        }

        MusicPrefab musicPrefab = null;
        // The loop does not stop at a match, so with duplicate race types the last matching entry
        // wins.
        foreach (var prefab in prefabs)
        {
            if (prefab.raceLevel == raceLevel)
            {
                musicPrefab = prefab;
            }
        }

        GameObject instance = null;
        if (musicPrefab != null && musicPrefab.musicToLoad)
        {
            instance = Instantiate(musicPrefab.musicToLoad);
        }

        if (!instance)
        {
            MusicController mc = GetComponent<MusicController>();
            if (mc)
            {
                mc.enabled = true;
            }
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
