/*
 * Carries split-screen match state between scenes as a singleton: car textures and names for both
 * sides, the car class, the win target, the AI opponent count and each side's wins. GetInstance
 * creates it on a new GameObject on first use. On non-TV builds, Awake forces landscape-right
 * orientation and OnDestroy restores the previous one; OnDestroy also clears Instance.
 */
using System;
using UnityEngine;

public class SplitCarsTexturesHolder : MonoBehaviour
{
    public static SplitCarsTexturesHolder Instance { get; private set; }

    public Texture carTextureLeft;
    public Texture carTextureRight;

    public string carNameLeft;
    public string carNameRight;

    public InfoCarData.CarClass carClass;

    /// <summary>
    /// Win target: a side whose count reaches it has won, so with wins 3 a side at 3 ends the
    /// match.
    /// </summary>
    public int wins;
    public int aiOpponents;
    
    public int winsLeft;
    public int winsRight;
    public Texture carTextureWinner
    {
        get
        {
            if (isCompleted)
            {
                // If both sides reached the target, the left side is reported as the winner.
                return isLeftWinner ? carTextureLeft : carTextureRight;
            }

            return null;
        }
    }
    
    public string carNameWinner
    {
        get
        {
            if (isCompleted)
            {
                return isLeftWinner ? carNameLeft : carNameRight;
            }

            return String.Empty;
        }
    }

    public bool isFirstRace => winsLeft == 0 && winsRight == 0;
    public bool isLeftWinner => winsLeft >= wins;
    public bool isRightWinner => winsRight >= wins;
    public bool isCompleted => isLeftWinner || isRightWinner;

    public static SplitCarsTexturesHolder GetInstance()
    {
        if (Instance == null)
        {
            Instance = new GameObject("_SplitCarsTexturesHolder").AddComponent<SplitCarsTexturesHolder>();
        }

        return Instance;
    }

    private ScreenOrientation prevOrientation;
    
    private void Awake()
    {
        if(!Settings.TvVersion)
        {
            prevOrientation = Screen.orientation;
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }
    }

    private void OnDestroy()
    {
        if(!Settings.TvVersion)
        {
            Screen.orientation = prevOrientation;
        }
        
        Instance = null;
    }

    public void Destroy()
    {
        // Instance is cleared right away because Destroy only removes the object at the end of the
        // frame, so GetInstance called in the same frame builds a fresh holder.
        Destroy(this.gameObject);
        Instance = null;
    }
}
