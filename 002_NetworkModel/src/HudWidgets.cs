using System.Collections.Generic;
using UnityEngine;

/// <summary>HUD clip of the shooting mini-game: one icon per patron, emptied shot by shot and refilled on Reload.</summary>
public class AmmoClip : MonoBehaviour
{
    public List<GameObject> patrons = new List<GameObject>();
    /// <summary>Shown on the shoot button while reloading.</summary>
    public GameObject btnBkg;

    int left = -1;

    int Left { get { if (left < 0) left = patrons.Count; return left; } }

    public bool isEmpty { get { return Left == 0; } }

    /// <summary>Spends a patron; false when the clip is empty.</summary>
    public bool UsePatron()
    {
        if (isEmpty)
            return false;
        left = Left - 1;
        if (patrons[left])
            patrons[left].SetActive(false);
        return true;
    }

    public void Reload()
    {
        left = patrons.Count;
        foreach (var p in patrons)
            if (p)
                p.SetActive(true);
    }

    public void SetBtnBkg(bool state)
    {
        if (btnBkg)
            btnBkg.SetActive(state);
    }
}

/// <summary>HUD icon kept on the edge of the screen over an object: RelativePosition -1..1 slides it from the left to the right end.</summary>
public class SnappedIcon : MonoBehaviour
{
    /// <summary>Half the width (local units) the icon moves over.</summary>
    public float halfRange = 400f;
    float relative;

    public float RelativePosition
    {
        get { return relative; }
        set
        {
            relative = Mathf.Clamp(value, -1f, 1f);
            var p = transform.localPosition;
            transform.localPosition = new Vector3(relative * halfRange, p.y, p.z);
        }
    }
}

/// <summary>
/// Start lights ("svetofor"): StartCounting lights the amber lamps one after another over the given time and the
/// green one when it runs out; RedLight stops the count and shows red (a false start).
/// </summary>
public class Svetofor : MonoBehaviour
{
    public List<GameObject> lamps = new List<GameObject>();
    public GameObject green;
    public GameObject red;

    float start, duration = -1f;

    void Show(int lit, bool isGreen, bool isRed)
    {
        for (int i = 0; i < lamps.Count; i++)
            if (lamps[i])
                lamps[i].SetActive(i < lit);
        if (green) green.SetActive(isGreen);
        if (red) red.SetActive(isRed);
    }

    public void StartCounting(float time)
    {
        gameObject.SetActive(true);
        start = Time.time;
        duration = Mathf.Max(0f, time);
        Show(0, false, false);
    }

    public void RedLight()
    {
        duration = -1f;
        Show(0, false, true);
    }

    void Update()
    {
        if (duration < 0f)
            return;
        float t = Time.time - start;
        if (t >= duration)
        {
            duration = -1f;
            Show(0, true, false);
        }
        else
            Show(Mathf.Min(lamps.Count, 1 + (int)(t / duration * lamps.Count)), false, false);
    }
}

/// <summary>
/// Sight of the shooting mini-game: it trails the target on screen; the zone the target is in (0 = centre) says
/// how good a shot is. A shot throws the sight off by a recoil (from the next frame, so the shot itself is judged
/// where it was aimed) it then recovers from.
/// </summary>
public class TargetSight : MonoBehaviour
{
    public GameObject target;
    public UILabel countLabel;
    public bool showBacksight = true;
    public GameObject backsight;
    /// <summary>Outer radius (screen pixels) of each zone, from the centre out.</summary>
    public float[] zoneRadii = { 10f, 30f, 60f };
    /// <summary>Share of the distance to the target the sight closes per second.</summary>
    public float follow = 4f;
    public float recoil = 40f;

    Vector2 sight, kick;

    Vector2 TargetOnScreen()
    {
        var cam = Camera.main;
        if (!target || !cam)
            return sight;
        var p = cam.WorldToScreenPoint(target.transform.position);
        return new Vector2(p.x, p.y);
    }

    void Update()
    {
        if (backsight)
            backsight.SetActive(showBacksight);
        sight += kick;
        kick = Vector2.zero;
        sight += (TargetOnScreen() - sight) * Mathf.Clamp01(follow * Time.deltaTime);
    }

    public void OnShot()
    {
        float a = Random.Range(0f, 2f * Mathf.PI);
        kick += new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * recoil;
    }

    /// <summary>Index of the zone the target is in, or the zone count when it is outside them all (or there is none).</summary>
    public int GetCurrentZoneIdx()
    {
        if (!target)
            return zoneRadii.Length;
        float d = (TargetOnScreen() - sight).magnitude;
        for (int i = 0; i < zoneRadii.Length; i++)
            if (d <= zoneRadii[i])
                return i;
        return zoneRadii.Length;
    }
}
