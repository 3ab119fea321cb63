using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints a car's materials from the ambient cache and skips work for cars behind the camera or far
/// away.
/// </summary>
public class CarAmbient : MonoBehaviour
{
    [SerializeField] Color _bottom;
    [SerializeField] Color _top;
    [SerializeField] private bool _optimizeByDistance = true;
    [SerializeField] private bool _optimizeByFrustum = true;
    [SerializeField] private bool _trafficVisual;
    
    /// <summary>
    /// Three 8-bit steps per channel; smaller changes don't re-upload colors to the materials.
    /// </summary>
    private const float Threshold = 3.0f/255;

    private List<Material> _materials = new List<Material>();
    private Transform _cachedTransform;

    /// <summary>
    /// Which of the ScatterFrameCount frames this instance still updates on when far away, so
    /// distant cars spread their sampling across frames.
    /// </summary>
    private int _scatterFrameIndex;
    private Color _bottomPrev;
    private Color _topPrev;
    private Color _rawBottom;
    private Color _rawTop;

    private const float OptimizeDistance = 50f;

    private int _bottomId;
    private int _topMinusBottomHalfId;

    private float _lerp;
    private float _zExtends;
    private CarDragRace _car;
    private TrafficAgent _traffic;

    /// <summary>
    /// Camera position and forward are static and refreshed once per frame by whichever instance
    /// runs OptimizeUpdate first.
    /// </summary>
    private static int _frameStamp = -1;
    
    private static Camera _cachedCamera;
    private static Vector3 _camPosition;
    private static Vector3 _camForward;

    private const float LerpParam = 0.3f;
    
    private CachedSpline.SplinePosition _splinePosition;

    private bool IsTraffic
    {
        // True for a traffic visual even when no TrafficAgent was found in the parents.
        get { return _trafficVisual || _traffic; }
    }

    private const int DesiredFPS = 30;
    private const int ScatterFrameCount = 4;

    public void SetupNewTraffic(TrafficAgent traffic)
    {
        _traffic = traffic;
        _zExtends = _traffic.GetComponent<Collider>().bounds.extents.z;
        InitAmbientColors();
    }

    private void InitAmbientColors()
    {
        if (IsTraffic)
        {
            CarAmbientCache.Cache.SampleTraffic(out _rawBottom, out _rawTop, _traffic);
        }
        else
        {
            CarAmbientCache.Cache.Sample(out _rawBottom, out _rawTop, _car);
        }

        // Snaps to the sampled colors with no smoothing, so a freshly set-up car doesn't fade in
        // from its old colors.
        _bottom = _rawBottom;
        _top = _rawTop;

        SetAmbientColor();
    }

    private static int _prevScatterFrameIndex = 0;

    private float _ambientPrev = 1.0f;
    
    /// <summary>
    /// Each read eases toward MaxShadow (rate 0.2) or MinShadow (rate 0.1), so the result depends
    /// on how often it is read.
    /// </summary>
    public float Ambient
    {
        get
        {
            float res = 1f;

            float g = _top.grayscale;

            if (g >= CarShadowManager.Instance.LightMapBlendFactor * CarAmbientCache.Cache.TopMult)
            {
                res = Mathf.Lerp(_ambientPrev, CarShadowManager.Instance.MaxShadow, 0.2f);
                _ambientPrev = res;
            }
            else
            {
                res = Mathf.Lerp(_ambientPrev, CarShadowManager.Instance.MinShadow, 0.1f);
                _ambientPrev = res;
            }

            return res;
        }
    }

    void Awake()
    {
        _cachedTransform = transform;
        // Round-robin over 0..3 by creation order: the 1st, 5th, 9th instance share index 0.
        _scatterFrameIndex = _prevScatterFrameIndex;
        _prevScatterFrameIndex = (_prevScatterFrameIndex + 1) % ScatterFrameCount;

        _topMinusBottomHalfId = Shader.PropertyToID("_TopMinusBottomHalfAmbient");
        _bottomId = Shader.PropertyToID("_BottomAmbient");

        // Materials are collected before the cache check so DisableAmbient can reset them to
        // neutral.
        CollectMaterials();

        if (CarAmbientCache.Cache == null || !CarAmbientCache.Cache.Valid)
        {
            Debug.LogError("CarAmbientCache wasn't found!");
            DisableAmbient();
            enabled = false;
            return;
        }

        // Smoothness scaled by 30 FPS becomes a per-second rate; with 0.3 it is 9, so at 30 FPS
        // each frame moves 0.3 of the way.
        _lerp = CarAmbientCache.Cache.Smoothness * DesiredFPS;
        _car = GetComponent<CarDragRace>();
        _traffic = GetComponent<TrafficAgent>();
        if (!_car && !_traffic)
        {
            var p = transform.parent;

            // A traffic visual may be a child of the agent, so the parents are walked up to the
            // first TrafficAgent.
            while (!_traffic && p != null)
            {
                _traffic = p.gameObject.GetComponent<TrafficAgent>();
                p = p.parent;
            }

            if (_traffic)
            {
                _zExtends = _traffic.GetComponent<Collider>().bounds.extents.z;
            }
        }
        else
        {
            _zExtends = GetComponent<Collider>().bounds.extents.z;
        }

        if (_car == null && _traffic == null)
        {
            // A traffic visual without an agent keeps its materials untouched until
            // SetupNewTraffic is called.
            if (_trafficVisual)
            {
                return;
            }

            DisableAmbient();
            Debug.LogError("Can't find CarDragRace or TrafficAgent components");
            return;
        }

        InitAmbientColors();
    }

    private void SetAmbientColor()
    {
        _bottomPrev = _bottom;
        _topPrev = _top;

        // Shaders get the bottom color and half the top-bottom difference, not the top color
        // itself.
        var bottomHalf = (_top - _bottom)*0.5f;

        for (int i = 0; i < _materials.Count; i++)
        {
            _materials[i].SetColor(_bottomId, _bottom);
            _materials[i].SetColor(_topMinusBottomHalfId, bottomHalf);
        }
    }

    void Update()
    {
        if (OptimizeUpdate()) return;

        if (_traffic != null)
        {
            CarAmbientCache.Cache.SampleTraffic(out _rawBottom, out _rawTop, _traffic);
        }
        else
        {
            CarAmbientCache.Cache.Sample(out _rawBottom, out _rawTop, _car);
        }

        // lerp * deltaTime above 1 is clamped by Color.Lerp, which then snaps to the target.
        _bottom = Color.Lerp(_bottom, _rawBottom, _lerp * Time.deltaTime);
        _top = Color.Lerp(_top, _rawTop, _lerp * Time.deltaTime);

        // Compared to the last uploaded colors, not last frame's, so slow drift still gets
        // uploaded once it adds up to the threshold.
        if (!ColorEqualsThreshold(ref _bottom, ref _bottomPrev) ||
           !ColorEqualsThreshold(ref _top, ref _topPrev))
        {
            SetAmbientColor();
        }
    }

    private bool OptimizeUpdate()
    {
        int frameCount = Time.frameCount;
        if (_frameStamp != frameCount)
        {
            _frameStamp = frameCount;
            _cachedCamera = Camera.main;

            if (_cachedCamera != null)
            {
                _camPosition = _cachedCamera.transform.position;
                _camForward = _cachedCamera.transform.forward;
            }
        }

        // With no main camera nothing is skipped.
        if (_cachedCamera == null)
        {
            return false;
        }

        if (_optimizeByFrustum)
        {
            // Uses the front bumper (forward times half length) so a car whose nose is still in
            // front of the camera isn't skipped.
            float refDot = Vector3.Dot(_cachedTransform.position + _cachedTransform.forward*_zExtends - _camPosition, _camForward);
            var isBehind = refDot <= 0;

            if (isBehind) return true;
        }

        if (!_optimizeByDistance)
        {
            return false;
        }
        
        float dist = (_cachedTransform.position - _camPosition).sqrMagnitude;
        // Past 50 units, updates only on one frame in four, picked by _scatterFrameIndex.
        if (dist > OptimizeDistance * OptimizeDistance && (frameCount % ScatterFrameCount) != _scatterFrameIndex)
        {
            return true;
        }

        return false;
    }

    private bool ColorEqualsThreshold(ref Color lhs, ref Color rhs)
    {
        return Mathf.Abs(lhs.r - rhs.r) < Threshold
               && Mathf.Abs(lhs.g - rhs.g) < Threshold
               && Mathf.Abs(lhs.b - rhs.b) < Threshold;
    }

    private void CollectMaterials()
    {
        _materials.Clear();

        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        foreach (var renderer in renderers)
        {
            if (!(renderer is MeshRenderer || renderer is SkinnedMeshRenderer))
            {
                continue;
            }

            // Traffic gets per-renderer material copies so cars tint on their own; player cars
            // write the shared materials.
            var mats = IsTraffic ? renderer.materials : renderer.sharedMaterials;

            foreach (var material in mats)
            {
                if (material != null && material.HasProperty(_bottomId))
                {
                    _materials.Add(material);
                }
            }
        }
    }

    public void DisableAmbient()
    {
        enabled = false;

        for (int i = 0; i < _materials.Count; i++)
        {
            // Gray bottom with zero difference is the neutral look when ambient is off.
            _materials[i].SetColor(_bottomId, Color.gray);
            _materials[i].SetColor(_topMinusBottomHalfId, Color.clear);
        }
    }
}
