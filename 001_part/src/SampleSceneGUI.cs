/*
 * Draws a clickable effect palette with Unity's immediate-mode GUI. On each GUI pass OnGUI applies
 * mySkin, writes a title, and lays out twenty small unlabeled buttons, each bound to one of the
 * prefab fields effect01 through effect20. Clicking a button clones that prefab into the scene
 * with identity rotation, so repeated clicks stack several live instances. Button names exist only
 * as tooltips, and the hovered name is read back from GUI.tooltip into a label along the bottom
 * edge of the screen.
 */
using UnityEngine;

/// <summary>
/// Holds no state beyond its Inspector references; the whole palette is rebuilt from scratch on
/// every GUI event, and GUI.skin is reassigned each time rather than once.
/// </summary>
public class SampleSceneGUI : MonoBehaviour
{

    //GUI Skin
    public GUISkin mySkin;

    //Use this variable to set the GameObject instantiated by the button.
    public GameObject effect01;
    /// <summary>
    /// The buttons use these prefabs strictly in order, with effect01 above on the first button, so
    /// the nth button in OnGUI clones effectNN; a new button must follow that numbering.
    /// </summary>
    public GameObject effect02;
    public GameObject effect03;
    public GameObject effect04;
    public GameObject effect05;
    public GameObject effect06;
    public GameObject effect07;
    public GameObject effect08;
    public GameObject effect09;
    public GameObject effect10;
    public GameObject effect11;
    public GameObject effect12;
    public GameObject effect13;
    public GameObject effect14;
    public GameObject effect15;
    public GameObject effect16;
    public GameObject effect17;
    public GameObject effect18;
    public GameObject effect19;
    public GameObject effect20;
    public GameObject effect21;
    public GameObject effect22;
    public GameObject effect23;
    public GameObject effect24;
    public GameObject effect25;
    public GameObject effect26;
    public GameObject effect27;
    public GameObject effect28;
    public GameObject effect29;
    public GameObject effect30;
    public GameObject effect31;
    public GameObject effect32;
    public GameObject effect33;
    public GameObject effect34;
    public GameObject effect35;
    public GameObject effect36;
    public GameObject effect37;
    public GameObject effect38;
    public GameObject effect39;
    public GameObject effect40;
    public GameObject effect41;
    public GameObject effect42;


    /// <summary>
    /// Runs for every GUI event, possibly several times a frame, but GUI.Button returns true only
    /// for the click event itself, so one click spawns one instance. Buttons are 20 by 20 pixels on
    /// a 30-pixel grid of seven columns: x is 10 plus 30 times the column, and rows sit at y 40, 70
    /// and 100. So effect08 wraps to (10, 70) and effect20 lands at (160, 100). The first three
    /// effects spawn at (0, 3, 0), three units above the rest, which appear at the world origin.
    /// GUI.tooltip only reflects controls drawn earlier in the same pass, so the tooltip label must
    /// stay last; it sits at Screen.height - 30 to follow the window's bottom.
    /// </summary>
    void OnGUI()
    {
        // 합성 GUI
        GUI.skin = mySkin;
        // 레이블
        GUI.Label(new Rect(70, 10, 300, 20), "FT ExplosionMaster Volume01");

        // Explosion Effect
        // AirExplosions01
        if (GUI.Button(new Rect(10, 40, 20, 20), new GUIContent(string.Empty, "AirExplosion01")))
            Instantiate(effect01, new Vector3(0f, 3, 0f), Quaternion.Euler(0f, 0f, 0f));
        // AirExplosions02
        if (GUI.Button(new Rect(40, 40, 20, 20), new GUIContent(string.Empty, "AirExplosion02")))
            Instantiate(effect02, new Vector3(0f, 3, 0f), Quaternion.Euler(0f, 0f, 0f));
        // AirExplosions_Smoke01
        if (GUI.Button(new Rect(70, 40, 20, 20), new GUIContent(string.Empty, "AirExplosion_Smoke01")))
            Instantiate(effect03, new Vector3(0f, 3, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion01
        if (GUI.Button(new Rect(100, 40, 20, 20), new GUIContent(string.Empty, "Explosion01")))
            Instantiate(effect04, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion02
        if (GUI.Button(new Rect(130, 40, 20, 20), new GUIContent(string.Empty, "Explosion02")))
            Instantiate(effect05, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion03
        if (GUI.Button(new Rect(160, 40, 20, 20), new GUIContent(string.Empty, "Explosion03")))
            Instantiate(effect06, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion04
        if (GUI.Button(new Rect(190, 40, 20, 20), new GUIContent(string.Empty, "Explosion04")))
            Instantiate(effect07, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion05
        if (GUI.Button(new Rect(10, 70, 20, 20), new GUIContent(string.Empty, "Explosion05")))
            Instantiate(effect08, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion06
        if (GUI.Button(new Rect(40, 70, 20, 20), new GUIContent(string.Empty, "Explosion06")))
            Instantiate(effect09, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion07
        if (GUI.Button(new Rect(70, 70, 20, 20), new GUIContent(string.Empty, "Explosion07")))
            Instantiate(effect10, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Side01
        if (GUI.Button(new Rect(100, 70, 20, 20), new GUIContent(string.Empty, "Explosion_Side01")))
            Instantiate(effect11, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Side02
        if (GUI.Button(new Rect(130, 70, 20, 20), new GUIContent(string.Empty, "Explosion_Side02")))
            Instantiate(effect12, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // ExplosionSmoke_Side01
        if (GUI.Button(new Rect(160, 70, 20, 20), new GUIContent(string.Empty, "ExplosionSmoke_Side01")))
            Instantiate(effect13, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke01
        if (GUI.Button(new Rect(190, 70, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke01")))
            Instantiate(effect14, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke02
        if (GUI.Button(new Rect(10, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke02")))
            Instantiate(effect15, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke03
        if (GUI.Button(new Rect(40, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke03")))
            Instantiate(effect16, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke04
        if (GUI.Button(new Rect(70, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke04")))
            Instantiate(effect17, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke05
        if (GUI.Button(new Rect(100, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke05")))
            Instantiate(effect18, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke06
        if (GUI.Button(new Rect(130, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke06")))
            Instantiate(effect19, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));
        // Explosion_Smoke07
        if (GUI.Button(new Rect(160, 100, 20, 20), new GUIContent(string.Empty, "Explosion_Smoke07")))
            Instantiate(effect20, new Vector3(0f, 0, 0f), Quaternion.Euler(0f, 0f, 0f));

        // 이펙트 이름 툴팁
        GUI.Label(new Rect(10, Screen.height - 30, 300, 25), GUI.tooltip);
    }
}
