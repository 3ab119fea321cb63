/*
 * Starts a two-player split-screen race. It finds two profile cars by model name and adds both as
 * player entries to a copy of the template level. The copy is marked split screen, kept across
 * scene loads, made the current level, and then its scene is loaded.
 */
using UnityEngine;

public class SplitRaceStarter:MonoBehaviour
{
    public string car1;
    public string car2;

    public LevelData levelData;

    private void AddCar(LevelData currentLevel, NetworkModel.Car car, string playerName)
    {
        // Each player is added under the "player" id with its own display name, carrying the
        // profile car's paint preset, upgrades and rating.
        LevelData.OpponentCar oppCar = new LevelData.OpponentCar("player", car.Model, playerName);
        oppCar.DefinePaint = true;
        oppCar.PresetId = car.PaintId;
        oppCar.upgrades = new UpgradeData2.UpgradeList(car.Upgrades);
        oppCar.RuntimeRating = (float)car.Rating;
        currentLevel.playerData.Add(oppCar);
    }

	void Start ()
	{
        NetworkModel.Car firstCar = Settings.Instance.profile.Cars.Find(c => c.Model == car1);
        NetworkModel.Car secondCar = Settings.Instance.profile.Cars.Find(c => c.Model == car2);
        // The level is instantiated so the added player entries go to a copy and leave the
        // template untouched.
        LevelData currentLevel = GameObject.Instantiate(levelData.gameObject).GetComponent<LevelData>();

        AddCar(currentLevel, firstCar, "player1");
        AddCar(currentLevel, secondCar, "player2");

        currentLevel.SplitScreen = true;

        // The copy has to survive the scene change because the loaded scene reads it through
        // Settings.Instance.levelData.
        DontDestroyOnLoad(currentLevel);
		Settings.Instance.levelData = currentLevel;
        ActionButton.LoadScene(currentLevel.sceneName, currentLevel);
	}
}
