using UnityEngine;

/// <summary>Developer cheats. unlockAll bypasses the unlock rules and stays off unless a developer turns it on.</summary>
public class CheatMenu : MonoBehaviour
{
    public static bool unlockAll = false;
}
