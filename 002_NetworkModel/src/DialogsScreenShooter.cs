/*
 * Takes a PNG screenshot of every comics dialog in the game, one after each text step. `Start`
 * walks every level of every entry in `sequences` and runs `ProcessComics` four times per level,
 * once for each comics variant, waiting for each run to finish. `ProcessComics` builds the comics
 * screen, moves it forward one text at a time, and calls `OnNext` after each step to save a file.
 * `id_main` counts across the whole run, while `id` restarts for each comics.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class DialogsScreenShooter : MonoBehaviour {
  private string name;
  public List<LevelsSequence> sequences = new List<LevelsSequence>();
  private int id;
  private int id_main;

  /// <summary>
  /// The file name joins the running total, the comics name and the step within it. For example,
  /// `id_main` 12, name "L1_Start" and `id` 0 give "Screens/12_L1_Start0.png".
  /// </summary>
  void OnNext() {
    if ( !Directory.Exists( "Screens"))
      Directory.CreateDirectory( "Screens");
    ScreenCapture.CaptureScreenshot( "Screens/" + id_main.ToString() + "_" + name + id.ToString() + ".png");
    id++;
    id_main++;
  }

  /// <summary>
  /// Does nothing when the comics is missing or has no phrases. Unity writes `CaptureScreenshot` at
  /// the end of the frame, so one frame is yielded before each capture and two after it, before the
  /// text moves on.
  /// </summary>
  IEnumerator ProcessComics( LevelData levelData, LevelData.Comics comics, string name ) {
    if ( comics == null || comics.phrases.Count == 0 )
      yield break;
    // The `LoadingScreen` component is added when the prefab lacks one, so every comics prefab can
    // be shot the same way.
    var obj = Instantiate( comics.screen );
    var screen = obj.GetComponent< LoadingScreen >();
    if ( screen == null )
      screen = obj.AddComponent< LoadingScreen >();
    screen.chapterName = levelData.levelsSequence != null ? levelData.levelsSequence.chapterName : string.Empty;
    screen.raceName = levelData.raceTitle;
    screen.comics = comics;
    this.name = name;
    id = 0;
    screen.StartScreenShoots();
    yield return null;
    OnNext();
    yield return null;
    yield return null;
    // Loops until `ForceNextText` returns false, taking one capture per text it advances.
    while ( screen.ForceNextText() ) {
      yield return null;
      OnNext();
      yield return null;
      yield return null;
    }

    Destroy( obj );
  }

  IEnumerator Start() {
    foreach ( var seq in sequences ) {
      foreach ( var ld in seq.levelsSequence ) {
        yield return StartCoroutine( ProcessComics( ld, ld.comics, ld.name + "_Start" ) );
        yield return StartCoroutine( ProcessComics( ld, ld.comicsOnLose, ld.name + "_Lose" ) );
        yield return StartCoroutine( ProcessComics( ld, ld.comicsShort, ld.name + "_Restart" ) );
        yield return StartCoroutine( ProcessComics( ld, ld.comicsOnWin, ld.name + "_Win" ) );
      }
    }
  }

  void Update () {
	
	}
}
