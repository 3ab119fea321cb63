/*
 * Holds inspector-tuned settings for three prefab sets, fragments, paints and sparkles, and
 * exposes them through read-only getters. Each set has the same five settings: a minimum and
 * maximum count, a random scale spread, a random position spread and an additive force, with
 * defaults of 50, 100, 0.5, 0.75 and 1000. The class is serializable, so Unity stores its values
 * inside whatever component holds it. Nothing here reads or combines the values.
 */
using UnityEngine;

[System.Serializable]
public class CrashFragmentsParams
{
    /// <summary>
    /// Prefab arrays. The getters hand back these same array instances, so a caller that writes
    /// into one changes the stored settings.
    /// </summary>
    [SerializeField]
    private GameObject[] _fragments;
    [SerializeField]
    private GameObject[] _paints;
    [SerializeField]
    private GameObject[] _sparkles;
    /// <summary>
    /// Nothing in this class checks that a minimum count stays at or below its maximum, or that any
    /// value is positive.
    /// </summary>
    [SerializeField]
    private int _fragMinCount = 50;
    [SerializeField]
    private int _fragMaxCount = 100;
    [SerializeField]
    private float _fragRandomScaleSpread = 0.5f;
    [SerializeField]
    private float _fragRandomPositionSpread = 0.75f;
    [SerializeField]
    private float _fragAdditiveForce = 1000f;
    [SerializeField]
    private int _paintsMinCount = 50;
    [SerializeField]
    private int _paintsMaxCount = 100;
    [SerializeField]
    private float _paintsRandomScaleSpread = 0.5f;
    [SerializeField]
    private float _paintsRandomPositionSpread = 0.75f;
    [SerializeField]
    private float _paintsAdditiveForce = 1000f;
    [SerializeField]
    private int _sparklesMinCount = 50;
    [SerializeField]
    private int _sparklesMaxCount = 100;
    [SerializeField]
    private float _sparklesRandomScaleSpread = 0.5f;
    [SerializeField]
    private float _sparklesRandomPositionSpread = 0.75f;
    [SerializeField]
    private float _sparklesAdditiveForce = 1000f;

    /// <summary>
    /// Getters only, so code outside this class can read these values but cannot set them.
    /// </summary>
    public int FragMinCount
    {
        get { return _fragMinCount; }
    }

    public int FragMaxCount
    {
        get { return _fragMaxCount; }
    }

    public float FragRandomScaleSpread
    {
        get { return _fragRandomScaleSpread; }
    }

    public float FragRandomPositionSpread
    {
        get { return _fragRandomPositionSpread; }
    }

    public float FragAdditiveForce
    {
        get { return _fragAdditiveForce; }
    }

    public GameObject[] Fragments
    {
        get { return _fragments; }
    }

    public int PaintsMinCount
    {
        get { return _paintsMinCount; }
    }

    public int PaintsMaxCount
    {
        get { return _paintsMaxCount; }
    }

    public float PaintsRandomScaleSpread
    {
        get { return _paintsRandomScaleSpread; }
    }

    public float PaintsRandomPositionSpread
    {
        get { return _paintsRandomPositionSpread; }
    }

    public float PaintsAdditiveForce
    {
        get { return _paintsAdditiveForce; }
    }

    public GameObject[] Paints
    {
        get { return _paints; }
    }

    public int SparklesMinCount
    {
        get { return _sparklesMinCount; }
    }

    public int SparklesMaxCount
    {
        get { return _sparklesMaxCount; }
    }

    public float SparklesRandomScaleSpread
    {
        get { return _sparklesRandomScaleSpread; }
    }

    public float SparklesRandomPositionSpread
    {
        get { return _sparklesRandomPositionSpread; }
    }

    public float SparklesAdditiveForce
    {
        get { return _sparklesAdditiveForce; }
    }

    public GameObject[] Sparkles
    {
        get { return _sparkles; }
    }
}
