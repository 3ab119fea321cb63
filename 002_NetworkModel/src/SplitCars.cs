/*
 * Holds inspector slots for five chapters, each with three cars and a level. Init flattens them
 * into static arrays in chapter order and passes them to LocalMultiplayerCarSettings.InitCars.
 * ChapterLevel reads those arrays, so Init must run first, and the last instance to call Init sets
 * what every caller sees.
 */
using UnityEngine;

public class SplitCars : MonoBehaviour
{
    [Header("Chapter 1")]
    public LocalMultiplayerCarSettings.CarInfo car1_8;
    public LocalMultiplayerCarSettings.CarInfo car2_8;
    public LocalMultiplayerCarSettings.CarInfo car3_8;
    public LevelData level_1;

    [Header("Chapter 2")]
    public LocalMultiplayerCarSettings.CarInfo car1_4;
    public LocalMultiplayerCarSettings.CarInfo car2_4;
    public LocalMultiplayerCarSettings.CarInfo car3_4;
    public LevelData level_2;

    [Header("Chapter 3")]
    public LocalMultiplayerCarSettings.CarInfo car1_2;
    public LocalMultiplayerCarSettings.CarInfo car2_2;
    public LocalMultiplayerCarSettings.CarInfo car3_2;
    public LevelData level_3;


    [Header("Chapter 4")]
    public LocalMultiplayerCarSettings.CarInfo car1_1;
    public LocalMultiplayerCarSettings.CarInfo car2_1;
    public LocalMultiplayerCarSettings.CarInfo car3_1;
    public LevelData level_4;


    [Header("Chapter 5")]
    public LocalMultiplayerCarSettings.CarInfo car1_0;
    public LocalMultiplayerCarSettings.CarInfo car2_0;
    public LocalMultiplayerCarSettings.CarInfo car3_0;
    public LevelData level_5;


    private static LocalMultiplayerCarSettings.CarInfo[] cars = null;

    private static LevelData[] levels = null;

    /// <summary>
    /// The chapter index is zero-based: 0 returns level_1.
    /// </summary>
    public LevelData ChapterLevel(int chapterId)
    {
        return levels[chapterId];
    }

    public void Init(bool forceRatings=false)
    {
        // Cars go in chapter-major order, three per chapter, so chapter c uses indices 3c to 3c +
        // 2.
        cars = new LocalMultiplayerCarSettings.CarInfo[] { car1_8, car2_8, car3_8, car1_4, car2_4, car3_4, car1_2, car2_2, car3_2, car1_1, car2_1, car3_1, car1_0, car2_0, car3_0 };
        levels = new LevelData[] { level_1, level_2, level_3, level_4, level_5 };
        LocalMultiplayerCarSettings.InitCars(cars, levels, forceRatings);
    }
}
