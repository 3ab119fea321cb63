/*
 * Supplies driver names. The player's nickname is used unless it contains "noname" in any case,
 * otherwise playerName is used. Random "first second" names are drawn from two localized lists by
 * a generator that can be reseeded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class DriverNames : MonoBehaviour {
    public string playerName = string.Empty;
    public List<string> fixedNames = new List<string>();

    [Header("Random names")]
	public List<string> firstNames = new List<string>();
	public List<string> secondNames = new List<string>();

	System.Random randomizer = new System.Random();

    public string PlayerNameOrNick
    {
        get
        {
            string name = playerName;
            if (!JcConnectionHelper.NickName.ToLower().Contains("noname"))
            {
                name = JcConnectionHelper.NickName;
            }
            return name;
        }
    }
    
	/// <summary>
	/// After reseeding, later GetRandomName calls repeat the same sequence for the same seed.
	/// </summary>
	public void SetSeed(int seed) {
		randomizer = new System.Random(seed);
	}

	public string GetRandomName() {
        // An empty list yields an empty part, so the result can start or end with a space.
        string firstName = firstNames.Count > 0 ? firstNames[randomizer.Next(0, firstNames.Count)] : string.Empty;
        string secondName = secondNames.Count > 0 ? secondNames[randomizer.Next(0, secondNames.Count)] : string.Empty;
        return string.Format("{0} {1}", LocaleContainer.Process(firstName), LocaleContainer.Process(secondName));
	}

	/// <summary>
	/// A seed of 0 keeps the current generator instead of reseeding it.
	/// </summary>
	public List<string> GetRandomNames(int count, int seed = 0) {
		if (seed != 0) {
			SetSeed(seed);
		}
		List<string> result = new List<string>();
		for (int i = 0; i < count; i++) {
			result.Add(GetRandomName());
		}

		return result;
	}
}
