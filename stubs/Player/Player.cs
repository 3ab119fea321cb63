// Stand-in for the Unity player that starts the game. Scenes are not shipped, so the first scene holds one object with
// the start-up script named on the command line (Intro by default, as the game's first scene does), and frames are
// played through the engine stand-in's player loop until the game quits or the frame count runs out, when the player
// quits.
// usage: mono Player.exe [StartupScript] [frames]
using System;
using UnityEngine;

static class Player
{
    static int Main(string[] args)
    {
        string script = args.Length > 0 ? args[0] : "Intro";
        int frames = args.Length > 1 ? int.Parse(args[1]) : 600;
        var type = Type.GetType(script + ", Assembly-CSharp");
        if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            Console.Error.WriteLine("no start-up script " + script + " in the game");
            return 2;
        }
        new GameObject(script).AddComponent(type);
        PlayerLoop.Run(frames);
        Debug.Log("player stopped at frame " + Time.frameCount + ", scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Application.Quit();      // the player closes as at a quit: the game's quit handlers run, its threads end with it
        Environment.Exit(0);
        return 0;
    }
}
