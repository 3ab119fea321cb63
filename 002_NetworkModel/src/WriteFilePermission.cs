using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Finds out whether the game may write files (screenshots) to the device's storage: Check tries to
/// create and remove a file in the app's data folder; isDone is set once it knows, hasAccess tells the answer.
/// </summary>
public class WriteFilePermission : MonoBehaviour
{
    public bool isDone { get; private set; }
    public bool hasAccess { get; private set; }

    public void Check()
    {
        isDone = false;
        try
        {
            string dir = Application.persistentDataPath;
            Directory.CreateDirectory(dir);
            string probe = Path.Combine(dir, ".write_check_" + GetInstanceID());
            File.WriteAllText(probe, string.Empty);
            File.Delete(probe);
            hasAccess = true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("No write access: " + e.Message);
            hasAccess = false;
        }
        isDone = true;
    }
}
