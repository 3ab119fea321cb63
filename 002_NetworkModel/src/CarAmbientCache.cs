/*
 * Builds and serves a baked table of ambient light colours along each race track spline, used to
 * tint cars and traffic. Build walks every track returned by TrackControl, samples points along
 * it, and casts rays down onto road colliders. Each hit is turned into a top colour (from the
 * lightmap) and a bottom colour (lightmap times albedo), and the results are stored in serialized
 * SplineAmbient arrays. At runtime, Sample and SampleTraffic map a car's track id and normalized
 * spline position into that table and interpolate neighbouring entries. OnEnable must run before
 * Build, because it sets the static road layer mask and the track reference, and registers the
 * static Cache instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in edit mode too, so OnEnable sets up the mask, tracks and Cache there and Build can bake
/// the table outside play mode.
/// </summary>
[ExecuteInEditMode]
public class CarAmbientCache : MonoBehaviour
{
    /// <summary>
    /// Saturation values blend the sampled colour toward its luminance grey: 1 keeps the colour and
    /// 0 gives pure grey. The multipliers then scale the result; both are applied only in Sample.
    /// </summary>
    [SerializeField] private float _topSaturation = 1f;
    [SerializeField] private float _bottomSaturation = 1f;
    [SerializeField] private float _topMult = 1f;
    [SerializeField] private float _bottomMult = 1f;
    [SerializeField, HideInInspector]private float _smoothness = 0.3f;
    [SerializeField, HideInInspector]private TrackControl _tracks;
    /// <summary>
    /// Serialized so the result of the last Build is saved together with the baked table.
    /// </summary>
    [SerializeField, HideInInspector]private bool _valid;
    [SerializeField]private float _trafficMult = 1f;
    
    /// <summary>
    /// One entry per track, indexed by track id; this is the baked data that Build writes and
    /// Sample reads.
    /// </summary>
    [SerializeField] private SplineAmbient[] _ambientSplineCache;

    /// <summary>
    /// Each cached point adds up SampleRate squared ray samples (100) and divides by that count.
    /// </summary>
    private const int SampleRate = 10;
    private const float SampleSize = 2f;
    
    /// <summary>
    /// Static handle to the active instance; OnEnable replaces any earlier one and OnDestroy clears
    /// it only if it still points here.
    /// </summary>
    private static CarAmbientCache _cache;
    public static CarAmbientCache Cache{ get{ return _cache; } }

    public float TopMult
    {
        get { return _topMult; }
        set { _topMult = value; }
    }

    public bool Valid
    {
        // Reports false whenever the table is missing or empty, even if the stored flag says
        // otherwise; otherwise the flag from the last Build is returned.
        get
        {
            if (_ambientSplineCache == null || _ambientSplineCache.Length == 0)
            {
                _valid = false;
            }

            return _valid;
        }
    }

    public float Smoothness{ get{ return _smoothness; } set { _smoothness = value; } }

    /// <summary>
    /// Both are static and start at -1; -1 for the mask means OnEnable could not find the
    /// "RoadCollision" layer, and Build refuses to run in that case.
    /// </summary>
    private static int _roadLayerMask = -1;
    private static int _lightMapNameId = -1;

    private List<Texture2D> _textures;
    /// <summary>
    /// Limits error logging to the first texture failure in each Build; Build resets it.
    /// </summary>
    private bool _errorLogged;
    /// <summary>
    /// Remembers the last collider hit so the next ray first tests that one collider before falling
    /// back to a layer-masked physics query.
    /// </summary>
    private Collider _cachedCollider;

    void Awake()
    {
        InitCarAOShadowManager();
    }
    
    private void OnEnable()
    {
        int layer = LayerMask.NameToLayer("RoadCollision");
        if (layer == -1)
        {
            BuildLog.LogError("Can't find road layer mask", BuildLog.Verbosity.High);
        }
        else
        {
            // Converts the layer index into a bit mask for Physics.Raycast, e.g. layer 9 gives
            // 512.
            _roadLayerMask = 1 << layer;
        }

        _lightMapNameId = Shader.PropertyToID("_LightMap");

        if (_cache != null && _cache != this)
        {
            // Only one cache may exist, so an earlier instance is destroyed at once before this
            // one becomes Cache.
            DestroyImmediate(_cache);
        }

        _tracks = FindObjectOfType<TrackControl>();
        _cache = this;
    }

    void OnDestroy()
    {
        if (_cache == this)
        {
            _cache = null;
        }
    }

    private void ValidateTexture (Texture2D texture)
    {
    }

    private void RestoreTexturesState ()
    {
    }

    private bool RayCast (Vector3 position, out RaycastHit hit)
    {
        // By C# precedence this reads (cached && cachedRaycast) || physicsRaycast: it casts
        // straight down, trying the cached collider first, then any collider on the road layer.
        if (_cachedCollider && _cachedCollider.Raycast(new Ray(position, -Vector3.up), out hit, Mathf.Infinity) ||
            Physics.Raycast(position, -Vector3.up, out hit, Mathf.Infinity, _roadLayerMask))
        {
            _cachedCollider = hit.collider;

            var r = hit.collider.GetComponent<RoadCollider>();
            // A hit counts only if the collider has a RoadCollider with a mesh renderer, because
            // the caller reads that renderer's material textures.
            return r != null && r.meshRenderer != null;
        }

        // Clearing the cache on a miss makes the next call go straight to the full physics query.
        _cachedCollider = null;
        
        return false;
    }

    private AmbientColor CacheAmbientAtPosition (Vector3 position)
    {
        var value = new AmbientColor();

        #region test lightmap
        {
            RaycastHit hit;
            var sampleColor = Color.clear;
            var shadowColor = Color.clear;

           // Each iteration that hits a road adds the lightmap texel to the top sum and lightmap
           // times albedo to the bottom sum; a miss adds white to both.
           for (int i = 0; i < SampleRate; i++)
            {
                for (int j = 0; j < SampleRate; j++)
                {
                    if (RayCast(position, out hit))
                    {
                        Texture2D albedo = null;
                        Renderer rend = hit.collider.GetComponent<RoadCollider>().meshRenderer;

                        try
                        {
                            // The cast and the material access sit in a try block, so a missing
                            // material or a non-Texture2D main texture skips this sample instead
                            // of aborting the bake.
                            albedo = (Texture2D) rend.sharedMaterial.mainTexture;
                        }
                        catch (Exception e)
                        {
                            if (!_errorLogged)
                            {
                                BuildLog.LogError("Can't find albedo " + position, BuildLog.Verbosity.High);
                            }

                            _errorLogged = true;
                            continue;
                        }

                        ValidateTexture(albedo);

                        Texture2D lightmap = null;

                        try
                        {
                            lightmap = (Texture2D) rend.sharedMaterial.GetTexture(_lightMapNameId);
                        }
                        catch (Exception e)
                        {
                            if (!_errorLogged)
                            {
                                BuildLog.LogError("Can't find lightmap " + position, BuildLog.Verbosity.High);
                            }

                            _errorLogged = true;
                            continue;
                        }

                        ValidateTexture(lightmap);

                        // The lightmap is read with the hit's second UV set and the albedo with
                        // the first.
                        var lightmapColor = lightmap.GetPixelBilinear(hit.textureCoord2.x, hit.textureCoord2.y);
                        var albedoColor = albedo.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y);

                        sampleColor += lightmapColor;
                        shadowColor += (lightmapColor * albedoColor);
                    }
                    else
                    {
                        sampleColor += Color.white;
                        shadowColor += Color.white;
                    }
                }
            }

            // Averages over all 100 iterations. Storing the result in AmbientColor converts it to
            // Color32, which clamps each channel to 0..1 and quantizes it to bytes.
            value.Top = ((Color) sampleColor/ (SampleRate*SampleRate));
            value.Bottom = ((Color) shadowColor/ (SampleRate*SampleRate));
        }
        #endregion
        
        return value;
    }

    private void SampleInternal(out Color bottom, out Color top, int track, float splinePosition)
    {
        // Maps position 0..1 onto the index range of the table and blends the two nearest entries.
        // For example, with 11 entries and position 0.37: i is 3.7, floor 3, ceil 4, lerp 0.7. At
        // position 1, i is 10, floor and ceil are both 10, and lerp is 0. Positions outside 0..1
        // are clamped first. The table needs at least one entry.
        var i = Mathf.Clamp01(splinePosition)*(_ambientSplineCache[track].Colors.Length - 1);
        var floor = Mathf.FloorToInt(i);
        var ceil = Mathf.CeilToInt(i);

        var lerp = i - floor;

        var a = _ambientSplineCache[track].Colors[floor];
        var b = _ambientSplineCache[track].Colors[ceil];

        bottom = Color.Lerp(a.Bottom, b.Bottom, lerp);
        top = Color.Lerp(a.Top, b.Top, lerp);
    }

    private void InitCarAOShadowManager()
    {
        CarAOManager.Init();
    }

    /// <summary>
    /// Rebuilds the whole table from the current tracks. Nothing is baked if TrackControl is absent
    /// or has no tracks, or if the road layer mask was never found.
    /// </summary>
    public void Build()
    {
        _errorLogged = false;

        if (_tracks == null || _tracks.TracksNum == 0)
        {
            BuildLog.LogError("Scene doesn't contain TrackControl component, unable to build ambient cache.", BuildLog.Verbosity.High);
            return;
        }

        if (_roadLayerMask == -1)
        {
            BuildLog.LogError("Cant find road layer mask, unable to build ambient cache.", BuildLog.Verbosity.High);
            return;
        }

        _textures = new List<Texture2D>();

        // Set before sampling and cleared in the catch block, so an exception leaves Valid false
        // and is then rethrown to the caller.
        _valid = true;
        
        try
        {
            _ambientSplineCache = new SplineAmbient[_tracks.TracksNum];

            for (int i = 0; i < _ambientSplineCache.Length; i++)
            {
                _tracks.tracks[i].CreateCache();
                // Each track gets one entry per whole unit of its length. For example, a length of
                // 50.7 gives 50 entries.
                _ambientSplineCache[i] = new SplineAmbient((int)_tracks.tracks[i].Length);

                for (int j = 0; j < _ambientSplineCache[i].Colors.Length; j++)
                {
                    // Spreads the entries evenly from 0 to 1. With 50 entries, j = 49 gives 49/49
                    // = 1, the end of the spline.
                    float normalizedPosition = (float) j/(_ambientSplineCache[i].Colors.Length - 1);
                    Vector3 position = _tracks.tracks[i].GetPositionOnSpline(normalizedPosition);
                    position.y ++; // a little bit upper then spline
                    _ambientSplineCache[i].Colors[j] = CacheAmbientAtPosition(position);
                }
            }
        }
        catch (Exception e)
        {
            _valid = false;
            throw;
        }
        finally
        {
            _textures = null;
        }
    }

    /// <summary>
    /// Blends the colours of the car's "from" track and "primary" track by their distances. For
    /// example, a from distance of 1 and a primary distance of 3 give l = 1/(1+3) = 0.25, so the
    /// colour is 25% of the way toward the primary track. A from distance of 0 gives l = 0, which
    /// is pure from-track colour. A missing spline position samples position 0.
    /// </summary>
    public void Sample(out Color bottom, out Color top, CarDragRace car)
    {
        var fromTrack = car.desiredTrack.from.trackId;
        var primTrack = car.desiredTrack.primary.trackId;

        var firstLerp = Mathf.Abs(car.desiredTrack.from.signedDist);
        var secondLerp = Mathf.Abs(car.desiredTrack.primary.signedDist);

        if (car.desiredTrack.from.position == null || car.desiredTrack.primary.position == null)
        {
          BuildLog.Log("null");
        }

        var fromPos = car.desiredTrack.from.position == null ? 0 : car.desiredTrack.from.position.globalPosition;
        var primaryPos = car.desiredTrack.primary.position == null ? 0 : car.desiredTrack.primary.position.globalPosition;

        Color fromBottom, fromTop;

        SampleInternal(out fromBottom, out fromTop, fromTrack, fromPos);

        var toBottom = fromBottom;
        var toTop = fromTop;

        // On the same track, the "to" colours stay equal to the "from" colours, so the blend
        // factor has no effect.
        if (fromTrack != primTrack)
        {
            SampleInternal(out toBottom, out toTop, primTrack, primaryPos);
        }

        float l = 0;

        if (firstLerp != 0)
        {
            l = firstLerp/(firstLerp + secondLerp);
        }

        bottom = Color.Lerp(fromBottom, toBottom, l);

        // Luminance with 0.299/0.587/0.114 weights. The grey colour also carries gray in alpha, so
        // bottom alpha moves toward the luminance as saturation drops below 1.
        float gray = bottom.r * 0.299f + bottom.g * 0.587f + bottom.b * 0.114f;
        Color dark = new Color(gray, gray, gray, gray);

        bottom = (dark * (1 - _bottomSaturation) + bottom * _bottomSaturation) * _bottomMult;
        
        top = Color.Lerp(fromTop, toTop, l);

        gray = top.r * 0.299f + top.g * 0.587f + top.b * 0.114f;
        // Unlike the bottom colour, the top grey keeps alpha at 1.
        Color dark2 = new Color(gray, gray, gray, 1);

        top = (dark2 * (1 - _topSaturation) + top * _topSaturation) *_topMult;
    }

    /// <summary>
    /// Traffic uses only its own track with no blending and no saturation step, just the traffic
    /// multiplier. Track ids outside the table return white.
    /// </summary>
    public void SampleTraffic(out Color bottom, out Color top, TrafficAgent traffic)
    {
        if (traffic.TrackId() < 0 || traffic.TrackId() > _ambientSplineCache.Length - 1)
        {
            bottom = Color.white;
            top = Color.white;
            return;
        }

        SampleInternal(out bottom, out top, traffic.TrackId(), traffic.Position());

        bottom = bottom*_trafficMult;
        top = top*_trafficMult;
    }
}

/// <summary>
/// Holds the baked ambient colours for one track, ordered from spline start to spline end.
/// </summary>
[Serializable]
public class SplineAmbient
{
    [SerializeField]private AmbientColor[] _colors;

    public SplineAmbient(int length)
    {
        _colors = new AmbientColor[length];
    }

    public AmbientColor[] Colors
    {
        get { return _colors; }
        set { _colors = value; }
    }
}

/// <summary>
/// Stores colours as Color32 to keep the serialized table compact; values read back lie in 0..1.
/// </summary>
[Serializable]
public struct AmbientColor
{
    [SerializeField]private Color32 _top;
    [SerializeField] private Color32 _bottom;

    public Color32 Top
    {
        get{ return _top; }
        set { _top = value; }
    }

    public Color32 Bottom
    {
        get{ return _bottom; }
        set { _bottom = value; }
    }
}
