/*
 * Renders the scene from one or two cameras into offscreen textures each frame, then runs a chain
 * of fullscreen passes over them: downsample with luminance, optional radial or motion blur,
 * bright pass, bloom blur, precompose and lens flare. A public FinalCompose step then draws each
 * view with colorize, fade and a distortion wave. Per-view settings and textures live in two
 * CameraContext objects, and _context points at the active one. The public properties, LateUpdate
 * and PostProcess all act on whichever context is active. Graphics resources are built in OnEnable
 * and freed in OnDisable, and SetCameraMode rebuilds them. Inspector values are copied into
 * contexts after deserialization, on mode change, and every edit-mode frame.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class PostProcessor : MonoBehaviour, ISerializationCallbackReceiver
{
    /// <summary>
    /// Blur strength below this (about 0.0078) turns blur off for the frame; it is compared with
    /// the motion alpha and with the radial mask value at the farthest corner.
    /// </summary>
    private const float AlphaThreshold = 2.0f / 255.0f;
    /// <summary>
    /// Layer 17 is removed from both scene cameras' culling masks in ValidateContextArray.
    /// </summary>
    private const int FlareLayerMask = 1 << 17;
    /// <summary>
    /// Layer 19 is the only layer the velocity camera draws, and it is removed from the scene
    /// cameras' masks.
    /// </summary>
    private const int VelocityLayerMask = 1 << 19;

    /// <summary>
    /// Read by GetDesiredSceneTextureDimensions only when resources are created, and read each
    /// frame by FinalCompose to choose the filter mode. Changing it does not resize textures until
    /// they are recreated.
    /// </summary>
    public static bool ReducedResolutionRendering { get; set; }
    /// <summary>
    /// When set, PostProcess skips the downsample, blur, bright pass and bloom blur passes and
    /// clears the bloom targets instead. Precompose then uses pass 3 and blur is forced off.
    /// </summary>
    public static bool SimplifiedRendering { get; set; }

    /// <summary>
    /// Gives the active context's scene texture size when an instance and texture exist; in split
    /// screen this is the per-view size, not the screen size.
    /// </summary>
    public static int ScreenWidth
    {
        get { return (instance && instance._context.sceneTexture ? instance._context.sceneTexture.width : Screen.width); }
    }

    public static int ScreenHeight
    {
        get { return (instance && instance._context.sceneTexture ? instance._context.sceneTexture.height : Screen.height); }
    }

    private static readonly string CommonDataPath = "Assets/PostProcessor/PostProcessorCommonData.asset";

    /// <summary>
    /// Source of the speed curves, camera filter time, motion blur limit and distortion wave
    /// settings, which are read every frame without a null check.
    /// </summary>
    [SerializeField]
    private PostProcessorCommonData commonData;

    public PostProcessorCommonData CommonData
    {
        get { return commonData; }
    }

    //---------------- Context controlled variables-----------------------------------
    [SerializeField, Range(0, 1)]
    private float hdrGamma;
    /// <summary>
    /// Inspector defaults; rendering reads the CameraContext copies. HdrMaxIntensity and HdrGamma
    /// combine as HdrMaxIntensity^-HdrGamma, so 4 and 0.5 give 0.5.
    /// </summary>
    [SerializeField, Range(0, 8)]
    private float hdrMaxIntensity = 4f;
    /// <summary>
    /// Sets finalBloomThreshold = 1/(1-threshold); at 0.5 luminance is scaled by 2 and offset by
    /// -1, so luma 0.5 maps to 0 and 1 maps to 1.
    /// </summary>
    [SerializeField, Range(0, 1)]
    private float bloomThreshold;
    [SerializeField, Range(0, 16)]
    private float bloomIntensity = 1f;
    /// <summary>
    /// The default alpha of 0 makes FinalCompose's colorize rgb terms zero and its w term the full
    /// vignette factor, so no tint is applied.
    /// </summary>
    [SerializeField]
    private Color colorize = new Color(1, 1, 1, 0);
    /// <summary>
    /// With begin 1 and expand 1 the ramp spans radius 1 to 2; see the vignette constants in
    /// PostProcess.
    /// </summary>
    [SerializeField, Range(0, 2)]
    private float vignetteBeginRadius = 1f;
    [SerializeField, Range(0, 1)]
    private float vignetteExpandRadius = 1f;
    /// <summary>
    /// Alpha 0 premultiplies to an all-zero vignette colour.
    /// </summary>
    [SerializeField]
    private Color vignetteColor = new Color(0, 0, 0, 0);
    /// <summary>
    /// Bound to both the precompose material and the flare material.
    /// </summary>
    [SerializeField]
    private Texture2D lensTexture;
    /// <summary>
    /// UpdateCameraConstants publishes this as VelocityGeometryScale 1 or 0; the motion blur pass
    /// forces 1 before rendering velocities.
    /// </summary>
    [SerializeField]
    private bool showVelocityGeometry = true;
    /// <summary>
    /// Scales blurBeginRadiusCurve; ExpandRadiusFactor and DistanceFactor scale the other two
    /// radial curves the same way.
    /// </summary>
    [SerializeField]
    private float beginRadiusFactor = 1f;
    [SerializeField]
    private float expandRadiusFactor = 1f;
    [SerializeField]
    private float distanceFactor = 1f;
    /// <summary>
    /// Lerp weight for the radial begin radius and distance and the motion alpha. At 0 the begin
    /// radius becomes 2 and the distance and alpha become 0; at 1 the curve values are used as is.
    /// Unity does not save it.
    /// </summary>
    [NonSerialized]
    public float BlurFactor = 1f;

    /// <summary>
    /// Shared by both views, unlike the per-context settings.
    /// </summary>
    public BlurTechnique blurTechnique;

    /// <summary>
    /// SplitScreen uses two contexts, each with a half-height scene texture, or a swapped one when
    /// the split is rotated.
    /// </summary>
    public enum CameraMode
    {
        SingleCamera,
        SplitScreen
    }

    /// <summary>
    /// Cast to int as the shader pass index for the bright pass and precompose: Radial 0, Motion 1,
    /// None 2; precompose uses 3 under SimplifiedRendering.
    /// </summary>
    public enum BlurTechnique
    {
        Radial,
        Motion,
        None
    }

    //---------------------------------------------------------------------------------
    public float HdrGamma
    {
        // Each of these properties touches only the active context, so in split screen select a
        // context first. In edit mode every property except SpeedOffset, AdditiveLayerColor and
        // FadeBlackFactor is overwritten from the inspector each frame.
        get { return _context.hdrGamma; }
        set { _context.hdrGamma = value; }
    }
    public float HdrMaxIntensity
    {
        get { return _context.hdrMaxIntensity; }
        set { _context.hdrMaxIntensity = value; }
    }
    public float BloomThreshold
    {
        get { return _context.bloomThreshold; }
        set { _context.bloomThreshold = value; }
    }
    public float BloomIntensity
    {
        get { return _context.bloomIntensity; }
        set { _context.bloomIntensity = value; }
    }
    public float SpeedOffset
    {
        // Added to the computed speed before any curve lookup, in the same units (world speed
        // times 3.6). It has no inspector field and is never reset by
        // CopyDefaultSettingsToContext.
        get { return _context.speedOffset; }
        set { _context.speedOffset = value; }
    }
    public Color Colorize
    {
        get { return _context.colorize; }
        set { _context.colorize = value; }
    }
    public float VignetteBeginRadius
    {
        get { return _context.vignetteBeginRadius; }
        set { _context.vignetteBeginRadius = value; }
    }
    public float VignetteExpandRadius
    {
        get { return _context.vignetteExpandRadius; }
        set { _context.vignetteExpandRadius = value; }
    }
    public Color VignetteColor
    {
        get { return _context.vignetteColor; }
        set { _context.vignetteColor = value; }
    }
    public float BeginRadiusFactor
    {
        get { return _context.beginRadiusFactor; }
        set { _context.beginRadiusFactor = value; }
    }
    public float ExpandRadiusFactor
    {
        get { return _context.expandRadiusFactor; }
        set { _context.expandRadiusFactor = value; }
    }
    public float DistanceFactor
    {
        get { return _context.distanceFactor; }
        set { _context.distanceFactor = value; }
    }
    public Color AdditiveLayerColor
    {
        // Passed unchanged to the precompose material each frame.
        get { return _context.additiveLayerColor; }
        set { _context.additiveLayerColor = value; }
    }
    public float FadeBlackFactor
    {
        // FinalCompose multiplies every colorize term by 1 - FadeBlackFactor, so at 1 the whole
        // colorize constant becomes zero.
        get { return _context.fadeBlackFactor; }
        set { _context.fadeBlackFactor = value; }
    }

    //--------------------------------------------------------------------------------
    //-------------------------------------------------------------------------------------------------------------
    [Serializable]
    public class DistortionWaveEffectParams
    {
        public float EffectTime = 1.0f;
        public AnimationCurve Distance = new AnimationCurve();
        public AnimationCurve Width = new AnimationCurve();
        public AnimationCurve Amp = new AnimationCurve();
    }
    //--------------------------------------------------------------------------------
    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
    }
    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // Runs after Unity loads the serialized fields, so _context is set and holds inspector
        // values before other callbacks. _cameraMode is not serialized, so after a load this uses
        // SingleCamera.
        ValidateContextArray(_cameraMode);
    }

    //----------------------------------------------------------------------------------------------------------
    private CameraContext[] _contextArray = new CameraContext[] { new CameraContext(), new CameraContext() };

    /// <summary>
    /// bloomTexture1 is 32x144 (16 extra rows) and bloomTexture2 is 36x128 (9/8 wide). Materials
    /// scale into the 32x128 region with 128/144 and 32/36, both about 0.889.
    /// </summary>
    public const int BloomVirtualWidth = 32;
    public const int BloomVirtualHeight = 128;

    [SerializeField, Range(0, 1)]
    float distortionWaveTimeForEditor = 1;
    [SerializeField, Range(0, 300)]
    float speedForEditor = 0;
    /// <summary>
    /// Only the first registered params object is kept; it is pushed at the start and popped at the
    /// end of LateUpdate and FinalCompose.
    /// </summary>
    PostProcessorParams _paramsForPreview = null;

    /// <summary>
    /// These textures are shared by both contexts; each view finishes its passes before the next
    /// view starts, so they are reused in turn. This one and the blurred and velocity textures are
    /// quarter size, and the bright pass texture is 1/16 size.
    /// </summary>
    RenderTexture _downsampledSceneTextureWithPreciseLuminance;
    RenderTexture _downsampledSceneTextureWithBrightPass;
    RenderTexture _blurredTexture;
    RenderTexture _bloomTexture3;
    RenderTexture _velocityTexture;

    /// <summary>
    /// A single cell with UVs. The tesselated mesh is a 40-column grid without UVs, drawn only
    /// while the distortion wave is active.
    /// </summary>
    Mesh _fullscreenQuad;
    Mesh _fullscreenQuadTesselated;
    //--------------------------------------------
    Camera _velocityCamera;
    /// <summary>
    /// Supplied by SetFlareData; its projection feeds the flare material, and it is never rendered
    /// here.
    /// </summary>
    Camera _flareCamera;
    //--------------------------------------------
    Material _flareMaterial;
    /// <summary>
    /// Shared by both views; only finalComposeMaterial is per context, so per-view values are set
    /// again right before each draw.
    /// </summary>
    Material _preComposeMaterial;
    Material _downsampeMaterial;
    Material _downsampeMaterial2;
    Material _brightPassMaterial;
    Material _blurHorzMaterial;
    Material _blurVertMaterial;
    Material _radialBlurMaterial;
    Material _motionBlurMaterial;

    public GpuVisibilityChecker gpuVisibilityChecker
    {
        get
        {
            // Created lazily per context. LateUpdate reads this property for each context before
            // PostProcess, which uses the field directly.
            if (_context.gpuVisibilityChecker == null)
            {
                _context.gpuVisibilityChecker = new GpuVisibilityChecker();
            }
            return _context.gpuVisibilityChecker;
        }
    }

    public Camera activeCamera
    {
        get { return _context.camera; }
        set
        {
            // Replacing a different non-null camera only logs in play mode; the new camera is
            // still assigned.
            if (_context.camera != null && value != null && _context.camera != value)
            {
                if (Application.isPlaying)
                {
                    Debug.LogError("PostProcessor cannot have more than 1 active camera");
                }
            }
            _context.camera = value;
            if (_context.camera != null)
            {
                // Resetting the previous position and velocity keeps the first blur frame from
                // seeing a jump from the old camera.
                _context.cameraPrevPosition = _context.camera.transform.position;
            }
            _context.cameraPrevVelocity = Vector3.zero;
        }
    }

    public Camera SceneCamera
    {
        get
        {
            // Rebuilt at most once per rendered frame per context by copying the gameplay camera
            // and then overriding its clear flags, target, field of view, aspect and mask.
            if (_context.cameraFrameId != Time.renderedFrameCount && _context.camera != null)
            {
                _context.sceneCamera.CopyFrom(_context.camera);
                _context.sceneCamera.clearFlags = CameraClearFlags.SolidColor;
                _context.sceneCamera.targetTexture = _context.sceneTexture;

                if (_cameraMode == CameraMode.SplitScreen)
                {
                    float fovInverseRelaFactor = 0.5f;
                    if (_rotatedSplit)
                    {
                        // Split screen sets tan(newFov) = k*tan(fov). With k = 0.5, 60° gives
                        // atan(0.866), about 40.9°. For a rotated 1080x960 texture k =
                        // 2*(960/1080)^2, about 1.58.
                        fovInverseRelaFactor = 2.0f * Mathf.Pow((float)_context.sceneTexture.height / (float)_context.sceneTexture.width, 2.0f);
                    }
                    _context.sceneCamera.fieldOfView = Mathf.Rad2Deg * Mathf.Atan(fovInverseRelaFactor * Mathf.Tan(_context.camera.fieldOfView * Mathf.Deg2Rad));
                }

                _context.sceneCamera.aspect = (float)_context.sceneTexture.width / (float)_context.sceneTexture.height;
                // ANDs in the context mask, so the camera never draws layers 17, 19 and 24, nor 22
                // or 21 for the respective context.
                _context.sceneCamera.cullingMask = _context.sceneCamera.cullingMask & _context.cullingMask;
                _context.cameraFrameId = Time.renderedFrameCount;
            }
            return _context.sceneCamera;
        }
    }

    private static PostProcessor _instance;
    public static PostProcessor instance
    {
        get { return _instance; }
    }
    void Awake()
    {
        // The last component to wake becomes the static instance; OnDestroy clears it only if it
        // is still this one.
        _instance = this;
    }
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }

        // Destroys the checkers of both contexts regardless of mode.
        for (int i = 0; i < _contextArray.Length; ++i)
        {
            if (_contextArray[i].gpuVisibilityChecker != null)
            {
                _contextArray[i].gpuVisibilityChecker.Destroy();
                _contextArray[i].gpuVisibilityChecker = null;
            }
        }
    }
    void OnEnable()
    {
        // Builds resources for the current mode; SetCameraMode repeats this release-and-create
        // pair when the mode changes.
        CreateGfxResources();
    }
    void OnDisable()
    {
        ReleaseGfxResources();
    }

    void ValidateContextArray(CameraMode mode)
    {
        // Copies inspector values into the contexts in use and always leaves context 0 active.
        if (mode == CameraMode.SingleCamera)
        {
            CopyDefaultSettingsToContext(_contextArray[0]);
            _context = _contextArray[0];
        }
        else if (mode == CameraMode.SplitScreen)
        {
            CopyDefaultSettingsToContext(_contextArray[0]);
            CopyDefaultSettingsToContext(_contextArray[1]);
            _context = _contextArray[0];
        }
        // Both masks are set in every mode. They differ only in hiding layer 22 for context 0 and
        // layer 21 for context 1.
        _contextArray[0].cullingMask = ~(1 << 24 | 1 << 22 | VelocityLayerMask | FlareLayerMask);
        _contextArray[1].cullingMask = ~(1 << 24 | 1 << 21 | VelocityLayerMask | FlareLayerMask);
    }

    CameraMode _cameraMode;
    bool _rotatedSplit;
    public void SetCameraMode(CameraMode mode, bool rotatedSplit = false)
    {
        // Nothing happens when the mode is unchanged, so a call that changes only rotatedSplit is
        // ignored.
        if (_cameraMode != mode)
        {
            // Release must run before _cameraMode changes, because it frees ContextCount contexts;
            // create then runs with the new count.
            ReleaseGfxResources();
            _cameraMode = mode;
            _rotatedSplit = rotatedSplit;
            ValidateContextArray(mode);
            CreateGfxResources();
            //--------------------------------------------------
            if (ProFlareBatch.Instance)
            {
                ProFlareBatch.Instance.SetupMeshes(true);
            }
            // Re-runs because the flare camera aspect comes from the freshly created scene
            // texture.
            ValidateFlareMaterial();
            //--------------------------------------------------
            if (ImpostorManager.Instance)
            {
                ImpostorManager.Instance.NotifyCameraModeChanged();
            }
        }
    }

    CameraContext _context;
    public int SelectActiveContext(int index)
    {
        // Compares by reference; any context other than 0 reports as 1. The caller can pass the
        // result back to restore the previous context.
        int prevIndex = (object)_context == (object)_contextArray[0] ? 0 : 1;
        if (index == 0)
        {
            // An invalid index, or index 1 outside split screen, only logs and leaves the active
            // context unchanged.
            _context = _contextArray[0];
        }
        else if (index == 1)
        {
            if (_cameraMode == CameraMode.SplitScreen)
            {
                _context = _contextArray[1];
            }
            else
            {
                Debug.LogError("Index '1' only available for split screen mode");
            }
        }
        else
        {
            Debug.LogError("Invalid context indext: " + index + ", should be '0' or '1'");
        }
        return prevIndex;
    }
    public int ContextCount
    {
        get { return _cameraMode == CameraMode.SplitScreen ? 2 : 1; }
    }

    public void PlayDistortionWaveEffect(Vector2 effectCenter)
    {
        // Affects only the active context's material and effect.
        _context.finalComposeMaterial.SetVector("DistortionWaveCenter", effectCenter);
        _context.distortionWaveEffect.Play(commonData.DistortionWaveOnNitro);
    }

    public void PlayCrashEffect(Vector2 effectCenter)
    {
        _context.finalComposeMaterial.SetVector("DistortionWaveCenter", effectCenter);
        _context.distortionWaveEffect.Play(commonData.DistortionWaveOnCrash);
    }

    public void SetParamsForPreview(PostProcessorParams previewParams)
    {
        // Ignored while another params object is registered; Unset clears only when passed that
        // same object.
        if (_paramsForPreview == null)
        {
            _paramsForPreview = previewParams;
        }
    }

    public void UnsetParamsForPreview(PostProcessorParams previewParams)
    {
        if (_paramsForPreview == previewParams)
            _paramsForPreview = null;
    }

    void ValidateFlareMaterial()
    {
        if (_flareCamera != null && _flareMaterial != null)
        {
            // Maps clip-space -1..1 to 0..1 as x*0.5+0.5; Metal uses -0.5 for y, so y = 1 maps to
            // 0.
            if (GpuInfo.isMetalApi)
            {
                _flareMaterial.SetVector(Snid.inst.ClipSpaceToTexcoord, new Vector4(0.5f, -0.5f, 0.5f, 0.5f));
            }
            else
            {
                _flareMaterial.SetVector(Snid.inst.ClipSpaceToTexcoord, new Vector4(0.5f, 0.5f, 0.5f, 0.5f));
            }
            // Uses the active context's scene texture, so the aspect follows whichever view is
            // active.
            _flareCamera.aspect = (float)_context.sceneTexture.width / (float)_context.sceneTexture.height;
            _flareMaterial.SetMatrix("ViewProj", getViewProjection(_flareCamera, true));
            _flareMaterial.SetTexture(Snid.inst.LensTex, lensTexture);
        }
    }
    public void SetFlareData(Camera flareCamera, Material flareMaterial)
    {
        _flareCamera = flareCamera;
        _flareMaterial = flareMaterial;
        ValidateFlareMaterial();
    }
    public void SetFlareMesh(Mesh flareMesh)
    {
        // Stored per active context; PostProcess draws the mesh of the context being processed.
        _context.flareMesh = flareMesh;
    }

    //-------------------------------------------------------------
    static Matrix4x4 getViewProjection(Camera camera, bool revertY)
    {
        // When revertY is set, the Windows editor and Metal negate the Y row. The z row then
        // becomes (row2 + row3)/2, so z' = (z + w)/2 maps depth -w..w to 0..w.
        Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
        if (Application.platform == RuntimePlatform.WindowsEditor || GpuInfo.isMetalApi)
        {
            if (revertY)
            {
                m.SetRow(1, -m.GetRow(1));
            }
        }
        //to clip space
        m.SetRow(2, (m.GetRow(2) + m.GetRow(3)) * 0.5f);
        return m;
    }
    public static void UpdateCameraConstants(Camera camera)
    {
        // Both matrices are set to the same value here.
        Shader.SetGlobalMatrix(Snid.inst.ViewProjPrev, getViewProjection(camera, false));
        Shader.SetGlobalMatrix(Snid.inst.ViewProjCurr, getViewProjection(camera, false));

        if (instance != null)
        {
            Shader.SetGlobalFloat(Snid.inst.VelocityGeometryScale, instance.showVelocityGeometry ? 1.0f : 0.0f);
        }
        else
        {
            Shader.SetGlobalFloat(Snid.inst.VelocityGeometryScale, 1.0f);
        }
    }

    public void TryDiscardContents(int cameraInstanceId)
    {
        // Acts only when the id is the active context's scene camera and the GPU is tiled, and it
        // discards depth only.
        if (cameraInstanceId == _context.sceneCameraInstanceId)
        {
            if (GpuInfo.instance.tiled)
            {
                _context.sceneTexture.DiscardContents(false, true);
            }
        }
    }

    void LateUpdate()
    {
        // Only the active context's camera is checked before every view is processed.
        if (_context.camera == null)
        {
            return;
        }

        if (!Application.isPlaying)
        {
            // Edit mode refreshes the material constants and inspector values each frame, so
            // inspector edits show at once.
            SetPersistentMaterialData();
            CopyDefaultSettingsToContext(_context);
        }

        if (_paramsForPreview != null)
        {
            _paramsForPreview.PushParams(this);
        }

        // Each view renders visibility meshes, renders the scene and then post-processes. The loop
        // leaves the last context active.
        for (int i = 0; i < ContextCount; ++i)
        {
            // Render Scene.
            SelectActiveContext(i);
            gpuVisibilityChecker.RenderVisibilityMeshes(_context.sceneTexture, SceneCamera);
            if (GpuInfo.instance.tiled)
            {
                _context.sceneTexture.DiscardContents(true, true);
            }
            SceneCamera.Render();
            PostProcess();
        }

        if (_paramsForPreview != null)
        {
            _paramsForPreview.PopParams(this);
        }
    }
    private void PostProcess()
    {
        // Computes this frame's blur parameters from camera speed, picks radial, motion or no
        // blur, and then runs the downsample, blur, bright pass, bloom and precompose passes for
        // the active context.
        Vector4 centerForRadialBlur = Vector4.zero;
        Vector4 radialBlurConsts = Vector4.zero;
        float distanceForRadialBlur = 0.0f;
        float alphaForMotionBlur = 0.0f;
        // A zero delta is replaced by 1e-6, so the velocity division stays finite while paused.
        float dt = Time.deltaTime == 0 ? 0.000001f : Time.deltaTime;
        if ((blurTechnique == BlurTechnique.Radial || blurTechnique == BlurTechnique.Motion) && SimplifiedRendering == false)
        {
            float speed;
            if (Application.isPlaying)
            {
                Vector3 worldVelocity = (_context.camera.transform.position - _context.cameraPrevPosition) / (dt);
                _context.cameraPrevPosition = _context.camera.transform.position;
                // First-order smoothing: with cameraFilterTime 0.5 and dt 0.02, the velocity moves
                // 4% toward the new value each frame. Multiplying by 3.6 turns metres per second
                // into km/h if world units are metres.
                _context.cameraPrevVelocity += dt * (worldVelocity - _context.cameraPrevVelocity) / commonData.cameraFilterTime;
                speed = _context.cameraPrevVelocity.magnitude * 3.6f;
                worldVelocity = _context.cameraPrevVelocity;
                {
                    // The blur centre is the screen projection of a point one unit ahead plus the
                    // smoothed velocity, normalised and clamped to 0..1.
                    Vector3 p = _context.camera.WorldToScreenPoint(_context.camera.transform.position + worldVelocity + _context.camera.transform.forward);
                    centerForRadialBlur.x = Mathf.Clamp01(p.x / _context.camera.pixelWidth);
                    centerForRadialBlur.y = Mathf.Clamp01(p.y / _context.camera.pixelHeight);
                }
            }
            else
            {
                centerForRadialBlur = new Vector4(0.5f, 0.5f);
                speed = speedForEditor;
            }
            speed += SpeedOffset;
            if (blurTechnique == BlurTechnique.Radial)
            {
                float radialBlurBeginRadiusOnBaseResolution = Mathf.Lerp(2, BeginRadiusFactor * commonData.blurBeginRadiusCurve.Evaluate(speed), BlurFactor);
                float radialBlurExpandRadiusOnBaseResolution = ExpandRadiusFactor * commonData.blurExpandRadiusCurve.Evaluate(speed);
                distanceForRadialBlur = Mathf.Lerp(0, DistanceFactor * commonData.blurDistanceCurve.Evaluate(speed), BlurFactor);
                // Builds the radial mask as r*(2/expand) - begin/expand. z is that mask at the
                // farthest corner with aspect correction: at centre (0.5, 0.5) on 16:9 with begin
                // 1 and expand 1, sqrt(0.889²+0.5²) ≈ 1.02 gives 1.04, clamped to 1.
                radialBlurConsts = new Vector4(2 / radialBlurExpandRadiusOnBaseResolution, -radialBlurBeginRadiusOnBaseResolution / radialBlurExpandRadiusOnBaseResolution);
                float maskValue = Mathf.Max(centerForRadialBlur.x, Mathf.Abs(1 - centerForRadialBlur.x)) * _blurredTexture.width / _blurredTexture.height;
                float intensityValue = Mathf.Max(centerForRadialBlur.y, Mathf.Abs(1 - centerForRadialBlur.y));
                radialBlurConsts.z = Mathf.Clamp01(Mathf.Sqrt(maskValue * maskValue + intensityValue * intensityValue) * radialBlurConsts.x + radialBlurConsts.y);
            }
            else if (blurTechnique == BlurTechnique.Motion)
            {
                alphaForMotionBlur = Mathf.Lerp(0, commonData.motionBlurAlphaCurve.Evaluate(speed), BlurFactor);
            }
        }
        else
        {
            // With blur off, the tracked position follows the camera and the velocity resets, so
            // re-enabling blur starts from rest.
            _context.cameraPrevPosition = _context.camera.transform.position;
            _context.cameraPrevVelocity = Vector3.zero;
        }

        // True means this frame uses no blur: the motion alpha or radial corner value is under
        // AlphaThreshold, or SimplifiedRendering is on.
        bool shouldFallbackToRadialBlur = blurTechnique == BlurTechnique.Motion && alphaForMotionBlur < AlphaThreshold ||
            blurTechnique == BlurTechnique.Radial && radialBlurConsts.z < AlphaThreshold || SimplifiedRendering;
        BlurTechnique blurTechniqueToUse = shouldFallbackToRadialBlur ? BlurTechnique.None : blurTechnique;

        if (blurTechniqueToUse == BlurTechnique.Motion)
        {
            // Copies the gameplay camera, not the scene camera, and draws only the velocity layer
            // into the quarter-size velocity texture.
            _velocityCamera.CopyFrom(_context.camera);
            _velocityCamera.targetTexture = _velocityTexture;
            _velocityCamera.aspect = (float)_velocityTexture.width / _velocityTexture.height;
            _velocityCamera.cullingMask = VelocityLayerMask;
            if (Application.isPlaying)
            {
                Matrix4x4 velocityViewProjection = getViewProjection(_velocityCamera, true);
                Shader.SetGlobalMatrix(Snid.inst.ViewProjPrev, _context.cameraPrevViewProj);
                Shader.SetGlobalMatrix(Snid.inst.ViewProjCurr, velocityViewProjection);
                // The previous matrix is stored per context, so split-screen views keep separate
                // motion history.
                _context.cameraPrevViewProj = velocityViewProjection;
            }
            else
            {
                Vector3 CameraPosChange = new Vector3(0, 0, speedForEditor * 0.033f);
                Shader.SetGlobalMatrix(Snid.inst.ViewProjCurr, getViewProjection(_velocityCamera, true));
                // Fakes the previous frame by moving the camera back: speed 100 shifts it 3.3
                // units, and it is restored after the matrix is read.
                _velocityCamera.transform.position -= CameraPosChange;
                Shader.SetGlobalMatrix(Snid.inst.ViewProjPrev, getViewProjection(_velocityCamera, true));
                _velocityCamera.transform.position += CameraPosChange;
            }
            Shader.SetGlobalFloat(Snid.inst.VelocityGeometryScale, 1.0f);
            // With limit L, the pack constants scale by 0.5/L and offset by 0.5. The unpack pair
            // (2L, -L) reverses this: for L = 10, 0.75 unpacks to 0.75*20 - 10 = 5.
            Shader.SetGlobalVector(Snid.inst.VelocityScalePackConst, new Vector4(-1.0f / commonData.motionBlurUcsLimit, 1.0f / commonData.motionBlurUcsLimit, 0.5f / commonData.motionBlurUcsLimit, 0.5f));
            _velocityCamera.Render();
        }

        float finalBloomThreshold = 1.0f / (1.0f - BloomThreshold);
        // Luminance weights are scaled by 1/(1-T) and offset by -T/(1-T), mapping luma T..1 onto
        // 0..1; at T = 0.5, luma 0.75 gives 0.5.
        Vector4 luminanceConsts = new Vector4(0.2989f * finalBloomThreshold, 0.5870f * finalBloomThreshold, 0.1140f * finalBloomThreshold, -BloomThreshold * finalBloomThreshold);
        if (SimplifiedRendering == false)
        {
            _context.sceneTexture.filterMode = FilterMode.Bilinear;
            // Pass 1 : downsample sceneTexture and compute precise luminance
            _downsampeMaterial.SetVector(Snid.inst.LuminanceConst, luminanceConsts);
            Blit(_context.sceneTexture, _downsampledSceneTextureWithPreciseLuminance, _downsampeMaterial);
        }
        Vector4 velocityScaleUnpackConst = new Vector4(2 * commonData.motionBlurUcsLimit, -commonData.motionBlurUcsLimit);

        //Pass 2 : apply blur
        if (SimplifiedRendering == false)
        {
            if (blurTechniqueToUse == BlurTechnique.Radial)
            {
                //setup additional uniform
                _radialBlurMaterial.SetVector(Snid.inst.RadialBlurCenter, centerForRadialBlur);
                _radialBlurMaterial.SetVector(Snid.inst.RadialBlurMaskIntensityConst, radialBlurConsts);
                _radialBlurMaterial.SetFloat(Snid.inst.RadialBlurDistance, distanceForRadialBlur);
                Blit(_downsampledSceneTextureWithPreciseLuminance, _blurredTexture, _radialBlurMaterial);
            }
            else if (blurTechniqueToUse == BlurTechnique.Motion)
            {
                _motionBlurMaterial.SetVector(Snid.inst.VelocityUnpackConst, velocityScaleUnpackConst);
                Blit(_downsampledSceneTextureWithPreciseLuminance, _blurredTexture, _motionBlurMaterial);
            }
        }
        if (SimplifiedRendering == false)
        {
            // Pass 3 : test pixel luminance against bloom threshold and flare threshold
            _downsampeMaterial2.SetVector(Snid.inst.LuminanceConst, luminanceConsts);
            Blit(_downsampledSceneTextureWithPreciseLuminance, _downsampledSceneTextureWithBrightPass, _downsampeMaterial2, (int)blurTechniqueToUse);
        }

        // Ping-pong pair: this frame writes Input while reading last frame's Output as
        // PrevBrightPass, then the index flips. With index 0 it writes [0] and reads [1]; next
        // frame it writes [1] and reads [0].
        RenderTexture bloomTexture1Input = _context.bloomTexture1[_context.bloomTexture1_index];
        RenderTexture bloomTexture1Output = _context.bloomTexture1[1 - _context.bloomTexture1_index];
        _context.bloomTexture1_index = 1 - _context.bloomTexture1_index;

        if (SimplifiedRendering == false)
        {
            // Pass 4 : brightpass blur
            _brightPassMaterial.SetFloat(Snid.inst.Threshold, BloomThreshold);
            _brightPassMaterial.SetTexture(Snid.inst.PrevBrightPass, bloomTexture1Output);
            Blit(_downsampledSceneTextureWithBrightPass, bloomTexture1Input, _brightPassMaterial);
        }
        else
        {
            // Simplified mode only clears the target; see SetRT.
            SetRT(bloomTexture1Input);
        }
        _context.sceneTexture.filterMode = FilterMode.Bilinear;
        // The checker gets the scene texture and the previous frame's bright pass result;
        // UpdateColorTexture below gets this frame's.
        _context.gpuVisibilityChecker.UpdateVisibilityTexture(_context.sceneTexture, bloomTexture1Output);
        if (SimplifiedRendering == false)
        {
            // Pass 5 : horizontal blur
            Blit(bloomTexture1Input, _context.bloomTexture2, _blurHorzMaterial);
        }
        else
        {
            SetRT(_context.bloomTexture2);
        }
        _context.gpuVisibilityChecker.UpdateColorTexture(bloomTexture1Input);
        if (SimplifiedRendering == false)
        {
            // Pass 6 : vertical blur
            Blit(_context.bloomTexture2, _bloomTexture3, _blurVertMaterial);
        }

        if (blurTechniqueToUse == BlurTechnique.Radial)
        {
            _preComposeMaterial.SetVector(Snid.inst.RadialBlurCenter, centerForRadialBlur);
            _preComposeMaterial.SetVector(Snid.inst.RadialBlurMaskIntensityConst, radialBlurConsts);
            // Precompose uses 4/7 of the blur-pass distance.
            _preComposeMaterial.SetFloat(Snid.inst.RadialBlurDistance, distanceForRadialBlur * 4f / 7f);
        }
        else if (blurTechniqueToUse == BlurTechnique.Motion)
        {
            _preComposeMaterial.SetVector(Snid.inst.VelocityUnpackConst, velocityScaleUnpackConst);
            _preComposeMaterial.SetFloat(Snid.inst.MotionBlurAlpha, alphaForMotionBlur);
        }

        // Scaling by (1 - T) offsets the brightening from the luminance remap: T = 0.5 with
        // intensity 1 gives 0.5.
        _preComposeMaterial.SetFloat(Snid.inst.BloomIntensity, BloomIntensity * (1.0f - BloomThreshold));
        _preComposeMaterial.SetFloat(Snid.inst.GammaCompressionPower, HdrGamma);
        _preComposeMaterial.SetFloat(Snid.inst.GammaCompressionFactor, Mathf.Pow(HdrMaxIntensity, -HdrGamma));
        float beginRadiusFullSize = VignetteBeginRadius + VignetteExpandRadius;
        float radialCoefFullSize = 1.0f / (beginRadiusFullSize * beginRadiusFullSize - VignetteBeginRadius * VignetteBeginRadius);
        // The vignette constants use outer radius = begin + expand and c = 1/(outer² - begin²).
        // Begin 1 and expand 1 give c = 1/3 and the vector (1.333, -0.333).
        _preComposeMaterial.SetVector(Snid.inst.VignetteIntensityConst, new Vector4(4 * radialCoefFullSize, -radialCoefFullSize * VignetteBeginRadius * VignetteBeginRadius)); //used in shader for intensity computation
        // The vignette colour is premultiplied by its alpha.
        _preComposeMaterial.SetColor(Snid.inst.VignetteColor, new Color(VignetteColor.r * VignetteColor.a, VignetteColor.g * VignetteColor.a, VignetteColor.b * VignetteColor.a, VignetteColor.a));
        _preComposeMaterial.SetColor(Snid.inst.AdditiveLayerColor, AdditiveLayerColor);
        if (SimplifiedRendering == false)
        {
            Blit(_downsampledSceneTextureWithPreciseLuminance, _context.preComposedTexture, _preComposeMaterial, (int)blurTechniqueToUse);
        }
        else
        {
            Blit(_downsampledSceneTextureWithPreciseLuminance, _context.preComposedTexture, _preComposeMaterial, 3);
        }

        //------
        if (_flareCamera != null)
        {
            if (!Application.isPlaying)
            {
                ValidateFlareMaterial();
            }

            if (_flareMaterial != null)
            {
                _flareMaterial.SetTexture(Snid.inst.ColorTex, _context.bloomTexture2);
                _flareMaterial.SetPass(0);
                Graphics.DrawMeshNow(_context.flareMesh, Matrix4x4.identity);
            }
        }
    }

    public void FinalCompose()
    {
        // For each view, advances or previews the distortion wave, sets the colorize constant and
        // draws the scene texture through the final compose material. Afterwards context 0 is
        // restored.
        if (enabled)
        {
            if (_paramsForPreview != null)
            {
                _paramsForPreview.PushParams(this);
            }
            for (int i = 0; i < ContextCount; ++i)
            {
                SelectActiveContext(i);
                if (Application.isPlaying)
                {
                    _context.distortionWaveEffect.Update(Time.deltaTime);
                }
                else
                {
                    _context.distortionWaveEffect.Apply(commonData.DistortionWaveOnNitro, distortionWaveTimeForEditor);
                }

                // Point filtering is used unless the wave is active, reduced resolution is on, or
                // the editor promo flag is set; each of these calls for bilinear filtering.
                _context.sceneTexture.filterMode = _context.distortionWaveEffect.IsActive || ReducedResolutionRendering || (Application.isEditor && commonData.highQualityForPromo) ? FilterMode.Bilinear : FilterMode.Point;
                float vignetteFactor = 1.0f - FadeBlackFactor;
                // Colorize (1, 0.5, 0, 0.5) with no fade gives (0.5, 0.25, 0, 0.5).
                Vector4 colorizeConst = new Vector4(Colorize.r * Colorize.a * vignetteFactor, Colorize.g * Colorize.a * vignetteFactor, Colorize.b * Colorize.a * vignetteFactor, (1.0f - Colorize.a) * vignetteFactor);
                _context.finalComposeMaterial.SetVector(Snid.inst.ColorizeConst, colorizeConst);
                RenderTexture destination = _context.sceneTexture;
                RenderTexture secondarySource = null;
                Material material = _context.finalComposeMaterial;
                bool useTesselatedMesh = _context.distortionWaveEffect.IsActive;
                // The local named destination is passed as the source texture and bound as
                // _MainTex. No render target is set here, so the quad lands on whatever target is
                // active when this is called.
                DrawFullscreenQuad(destination, secondarySource, material, 0, useTesselatedMesh);
            }
            SelectActiveContext(0);

            if (_paramsForPreview != null)
            {
                _paramsForPreview.PopParams(this);
            }
        }
    }

    //---------------------------------------------------------------------
    RenderTexture CreateTemporaryRT(string name, int width, int height)
    {
        // These are plain RenderTextures owned by this component, not pooled ones: no depth,
        // ARGB32, bilinear and clamped. ReleaseGfxResources destroys them.
        RenderTexture result = new RenderTexture(width, height, 0, RenderTextureFormat.ARGB32);
        result.name = name;
        result.filterMode = FilterMode.Bilinear;
        result.wrapMode = TextureWrapMode.Clamp;
        return result;
    }

    //---------------------------------------------------------------------
    void GetDesiredSceneTextureDimensions(out int width, out int height)
    {
        // The per-view scene size. Split screen halves the height, 1920x1080 giving 1920x540; a
        // rotated split swaps the axes, giving 1080x960.
        width = Screen.width;
        height = Screen.height;

        Camera castCamera = Camera.main; // HACK FOR LOBBY SCREEN ===> ( Inspector settings don't match actual size. EG: GameScreen resolution is (0,0) but camera size is (1227, 555) ). We need Camera for position so assume size is same.

        if (castCamera)
        {
            width = Camera.main.pixelWidth;
            height = Camera.main.pixelHeight;
        }

        if (_cameraMode == CameraMode.SplitScreen)
        {
            if (_rotatedSplit)
            {
                int temp = width;
                width = height;
                height = temp / 2;
            }
            else
            {
                height = height / 2;
            }
        }

        if (ReducedResolutionRendering)
        {
            // Scales by 0.8 and then clears the low four bits to reach a multiple of 16: 1227x555
            // becomes 981x444 and then 976x432.
            width = (int)((int)(width * 0.8f) & (~15));
            height = (int)((int)(height * 0.8f) & (~15));
        }
    }
    RenderTexture CreateSceneTexture(int width, int height)
    {
        // RGB565 has no alpha channel; ARGB32 is used in the editor, on Tegra and on Metal. A
        // 16-bit depth buffer is attached.
        RenderTextureFormat textureFormat = Application.isEditor || GpuInfo.instance.family == GpuFamily.TEGRA || GpuInfo.isMetalApi ? RenderTextureFormat.ARGB32 : RenderTextureFormat.RGB565;
        RenderTexture result = new RenderTexture(width, height, 16, textureFormat);
        result.name = "PostProcessor.SceneTexture";
        return result;
    }

    void CreateGfxResources()
    {
        int screenWidth;
        int screenHeight;
        GetDesiredSceneTextureDimensions(out screenWidth, out screenHeight);

        // Per view this creates a full-size scene texture, a quarter-size precompose target, its
        // own compose material and wave effect, two 32x144 bloom textures and one 36x128 bloom
        // texture.
        for (int i = 0; i < ContextCount; ++i)
        {
            _contextArray[i].sceneTexture = CreateSceneTexture(screenWidth, screenHeight);
            _contextArray[i].preComposedTexture = CreateTemporaryRT("PostProcessor.PrecomposedTexture", screenWidth / 4, screenHeight / 4);
            _contextArray[i].finalComposeMaterial = new Material(Shader.Find("Postprocess/Compose"));
            _contextArray[i].distortionWaveEffect = new DistortionWaveEffect(_contextArray[i].finalComposeMaterial);
            _contextArray[i].bloomTexture1[0] = CreateTemporaryRT("PostProcessor.BloomTexture10", BloomVirtualWidth, BloomVirtualHeight + 16);
            _contextArray[i].bloomTexture1[1] = CreateTemporaryRT("PostProcessor.BloomTexture11", BloomVirtualWidth, BloomVirtualHeight + 16);
            _contextArray[i].bloomTexture2 = CreateTemporaryRT("PostProcessor.BloomTexture2", BloomVirtualWidth * 9 / 8, BloomVirtualHeight);
        }

        _downsampledSceneTextureWithPreciseLuminance = CreateTemporaryRT("PostProcessor.DownsampledSceneWithLuminance", screenWidth / 4, screenHeight / 4);
        _downsampledSceneTextureWithBrightPass = CreateTemporaryRT("PostProcessor.DownsampledSceneWithBrightPass", screenWidth / 16, screenHeight / 16);
        _velocityTexture = new RenderTexture(screenWidth / 4, screenHeight / 4, 16, RenderTextureFormat.ARGB32);
        _velocityTexture.name = "PostProcessor.VelocityTexture";
        _blurredTexture = CreateTemporaryRT("PostProcessor.BlurredTexture", screenWidth / 4, screenHeight / 4);
        _bloomTexture3 = CreateTemporaryRT("PostProcessor.BloomTexture3", BloomVirtualWidth, BloomVirtualHeight);

        for (int i = 0; i < ContextCount; ++i)
        {
            GameObject cameraGameObject = new GameObject("SceneCamera", typeof(Camera));
            cameraGameObject.hideFlags = HideFlags.HideAndDontSave;
            _contextArray[i].sceneCamera = cameraGameObject.GetComponent<Camera>();
            _contextArray[i].sceneCameraInstanceId = _contextArray[i].sceneCamera.GetInstanceID();
            // Scene cameras stay disabled and are rendered only through the explicit call in
            // LateUpdate.
            _contextArray[i].sceneCamera.enabled = false;
            // The helper is added only when Camera.main exists and carries one.
            if (Camera.main != null && Camera.main.GetComponent<StaticSceneHelper>() != null)
            {
                StaticSceneHelper ssHelper = cameraGameObject.AddComponent<StaticSceneHelper>();
                ssHelper.ManualRendarable = true;
            }
        }
        GameObject velocityCameraGameObject = new GameObject("VelocityCamera", typeof(Camera));
        velocityCameraGameObject.hideFlags = HideFlags.HideAndDontSave;
        _velocityCamera = velocityCameraGameObject.GetComponent<Camera>();
        _velocityCamera.enabled = false;
        _preComposeMaterial = new Material(Shader.Find("Postprocess/Precompose"));
        _downsampeMaterial = new Material(Shader.Find("Postprocess/Downsample_4x4_aaluminance"));
        _downsampeMaterial2 = new Material(Shader.Find("Postprocess/Downsample_4x4_bright_pass"));
        _brightPassMaterial = new Material(Shader.Find("Postprocess/Downsample_8x1_bloom"));
        _blurHorzMaterial = new Material(Shader.Find("Postprocess/BlurHorz"));
        _blurVertMaterial = new Material(Shader.Find("Postprocess/BlurVert"));
        _radialBlurMaterial = new Material(Shader.Find("Postprocess/RadialBlur"));
        _motionBlurMaterial = new Material(Shader.Find("Postprocess/MotionBlur"));
        // Must follow texture and material creation, because it binds these textures and reads
        // their sizes.
        SetPersistentMaterialData();
        _fullscreenQuad = CreateTesselatedMesh("FullscreenQuad", 1, 1, true);
        // The tesselated mesh has 25 rows for a single camera and 13 for split screen.
        _fullscreenQuadTesselated = CreateTesselatedMesh("FullscreenQuadTesselated", 40, _cameraMode == CameraMode.SingleCamera ? 25 : 13, false);
    }

    void ReleaseGfxResources()
    {
        // Frees ContextCount contexts, so it must run while _cameraMode still matches the
        // resources that were created.
        DestroyImmediate(_fullscreenQuad);
        DestroyImmediate(_fullscreenQuadTesselated);
        DestroyImmediate(_velocityCamera.gameObject);
        for (int i = 0; i < ContextCount; ++i)
        {
            DestroyImmediate(_contextArray[i].sceneCamera.gameObject);
            DestroyImmediate(_contextArray[i].preComposedTexture);
            DestroyImmediate(_contextArray[i].sceneTexture);
            DestroyImmediate(_contextArray[i].bloomTexture1[0]);
            DestroyImmediate(_contextArray[i].bloomTexture1[1]);
            DestroyImmediate(_contextArray[i].bloomTexture2);
        }
        DestroyImmediate(_downsampledSceneTextureWithBrightPass);
        DestroyImmediate(_downsampledSceneTextureWithPreciseLuminance);
        DestroyImmediate(_velocityTexture);
        DestroyImmediate(_blurredTexture);
        DestroyImmediate(_bloomTexture3);
    }

    void SetPersistentMaterialData()
    {
        // Per-view vertex placement for the final quad. The single camera uses mul (1,0,0,1) with
        // no offset; a normal split halves y and offsets only context 0 by 0.5.
        if (_cameraMode == CameraMode.SingleCamera)
        {
            _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 1));
            _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0, 0, 0));
        }
        else if (_cameraMode == CameraMode.SplitScreen)
        {
            if (_rotatedSplit == false)
            {
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 0.5f));
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0.5f, 0, 0));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(1, 0, 0, 0.5f));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 0, 0, 0));
            }
            else
            {
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(0, 0.5f, -1, 0));
                _contextArray[0].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(0, 1, 0, 0));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformMul", new Vector4(0, -0.5f, 1, 0));
                _contextArray[1].finalComposeMaterial.SetVector("preVtxTransformAdd", new Vector4(1, 0, 0, 0));
            }
        }

        for (int i = 0; i < ContextCount; ++i)
        {
            _contextArray[i].finalComposeMaterial.SetTexture("_PreComposeTex", _contextArray[i].preComposedTexture);
            // The ratio comes from the active context's scene texture, which has the same size for
            // every context.
            _contextArray[i].finalComposeMaterial.SetFloat("AspectRatio", 1.0f * ScreenWidth / ScreenHeight);
            _contextArray[i].finalComposeMaterial.SetVector("DistortionWaveCenter", new Vector2(0f, 0f));
        }

        _motionBlurMaterial.SetVector("_TexelSize", new Vector4(1.0f / _blurredTexture.width, 1.0f / _blurredTexture.height));
        _motionBlurMaterial.SetTexture("_VelocityTex", _velocityTexture);

        _preComposeMaterial.SetTexture("_VelocityTex", _velocityTexture);
        _preComposeMaterial.SetTexture("_BloomTex", _bloomTexture3);
        _preComposeMaterial.SetTexture("_LensTex", lensTexture);
        _preComposeMaterial.SetTexture("_BlurredTex", _blurredTexture);
        _preComposeMaterial.SetVector("_TexelSize", new Vector4(1.0f / _context.preComposedTexture.width, 1.0f / _context.preComposedTexture.height));
        _preComposeMaterial.SetVector("aspectCorrection", new Vector4(1.0f * _blurredTexture.width / _blurredTexture.height, 1.0f));

        _downsampeMaterial.SetVector("_TexelSize", new Vector4(1.0f / _context.sceneTexture.width, 1.0f / _context.sceneTexture.height));
        _downsampeMaterial2.SetTexture("_BlurredTex", _blurredTexture);
        _downsampeMaterial2.SetVector("_TexelSize", new Vector4(1.0f / _downsampledSceneTextureWithPreciseLuminance.width, 1.0f / _downsampledSceneTextureWithPreciseLuminance.height));

        _radialBlurMaterial.SetVector("aspectCorrection", new Vector4(1.0f * _blurredTexture.width / _blurredTexture.height, 1.0f));

        _brightPassMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        // The bright pass draws into the top 128/144 of bloomTexture1.
        _brightPassMaterial.SetVector("vtxPreTransform", new Vector4(1.0f, 1.0f * BloomVirtualHeight / _contextArray[0].bloomTexture1[0].height, 0, 0));

        _blurHorzMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        _blurHorzMaterial.SetVector("uvTransform", new Vector4(1.0f, 1.0f * BloomVirtualHeight / _contextArray[0].bloomTexture1[0].height, 0, 0));
        _blurHorzMaterial.SetVector("vtxPreTransform", new Vector4(1.0f * BloomVirtualWidth / _contextArray[0].bloomTexture2.width, 1.0f, 0, 0));

        _blurVertMaterial.SetVector("_TexelSize", new Vector4(1.0f / BloomVirtualWidth, 1.0f / BloomVirtualHeight));
        _blurVertMaterial.SetVector("uvTransform", new Vector4(1.0f * BloomVirtualWidth / _contextArray[0].bloomTexture2.width, 1.0f, 0, 0));

        Material[] fullscreenNormalMapingMaterials = new Material[] {
            _motionBlurMaterial,
            _preComposeMaterial,
            _downsampeMaterial,
            _downsampeMaterial2,
            _radialBlurMaterial,
            _brightPassMaterial,
            _blurHorzMaterial,
            _blurVertMaterial
		};
        // Post materials take the platform texture scale and offset from GpuInfo.
        foreach (Material mat in fullscreenNormalMapingMaterials)
        {
            if (mat != null)
            {
                mat.SetVector("vtxTransform", GpuInfo.instance.GetTexScaleOffset(1, 1));
            }
        }

        Material[] fullscreenInvertMapingMaterials = new Material[] {
            _contextArray[0].finalComposeMaterial,
            _contextArray[1].finalComposeMaterial
		};
        foreach (Material mat in fullscreenInvertMapingMaterials)
        {
            if (mat != null)
            {
                // (2, 2, -1, -1) maps mesh coordinates 0..1 to -1..1.
                mat.SetVector("vtxTransform", new Vector4(2, 2, -1, -1));
            }
        }
    }

    public void SetRT(RenderTexture destination)
    {
        // Makes destination the active target and clears colour and depth to opaque red; Blit
        // relies on this to select where it draws.
        RenderTexture.active = destination;
        GL.Clear(true, true, new Color(1, 0, 0, 1)); // CLEAR TEXTURE TO AVOID RENDERDOC ERROR IN VULKAN.
    }

    public void Blit(Texture source, RenderTexture destination, Material material, int materialPass = 0)
    {
        // The destination takes effect only through SetRT; DrawFullscreenQuad does not use it.
        SetRT(destination);
        DrawFullscreenQuad(source, destination, material, materialPass);
    }

    void DrawFullscreenQuad(Texture source, RenderTexture destination, Material material, int materialPass = 0,
        bool useHighlyTesselatedMesh = false)
    {
        // Binds source as _MainTex, activates the pass and draws into the currently active target.
        material.SetTexture(Snid.inst.MainTex, source);
        material.SetPass(materialPass);

        if (useHighlyTesselatedMesh)
        {
            Graphics.DrawMeshNow(_fullscreenQuadTesselated, Matrix4x4.identity);
        }
        else
        {
            Graphics.DrawMeshNow(_fullscreenQuad, Matrix4x4.identity);
        }
    }
    static Mesh CreateTesselatedMesh(string name, int CountX, int CountY, bool createUvSet)
    {
        Mesh result = new Mesh();
        result.name = name;
        // Builds a grid of (X+1)*(Y+1) vertices spanning 0..1 on both axes, with steps 1/X and
        // 1/Y. A 40x25 grid has 1066 vertices and 6000 indices.
        float quakeSize = 1.0f / CountX;
        float quakeOneOverSize = 1.0f / CountY;
        Vector3[] vertices = new Vector3[(CountX + 1) * (CountY + 1)];
        for (int j = 0; j < CountY + 1; ++j)
        {
            for (int i = 0; i < CountX + 1; ++i)
            {
                vertices[j * (CountX + 1) + i] = new Vector3(i * quakeSize, j * quakeOneOverSize, 0);
            }
        }

        result.vertices = vertices;

        if (createUvSet)
		{
            Vector2[] uvs = new Vector2[(CountX + 1) * (CountY + 1)];
            for (int j = 0; j < CountY + 1; ++j)
            {
                for (int i = 0; i < CountX + 1; ++i)
                {
                    uvs[j * (CountX + 1) + i] = new Vector2(i * quakeSize, j  * quakeOneOverSize);
                }
            }

            result.uv = uvs;
        }
		
        int triangleCount = CountX * CountY * 6;
        int[] triangles = new int[triangleCount];
        for (int y = 0; y < CountY; y++)
        {
            for (int x = 0; x < CountX; x++)
            {
                int triangleIndex = (y * CountX + x) * 6;
                // Each cell makes two triangles, (bottom-left, top-left, top-right) and
                // (bottom-left, top-right, bottom-right).
                triangles[triangleIndex + 0] = (y + 0) * (CountX + 1) + x;
                triangles[triangleIndex + 1] = (y + 1) * (CountX + 1) + x;
                triangles[triangleIndex + 2] = (y + 1) * (CountX + 1) + x + 1;

                triangles[triangleIndex + 3] = (y + 0) * (CountX + 1) + x;
                triangles[triangleIndex + 4] = (y + 1) * (CountX + 1) + x + 1;
                triangles[triangleIndex + 5] = (y + 0) * (CountX + 1) + x + 1;
            }
        }

        result.triangles = triangles;
        // Passing true frees the CPU-side copy, so the mesh is no longer readable.
        result.UploadMeshData(true);
        return result;
    }
    void CopyDefaultSettingsToContext(CameraContext context)
    {
        // Copies 11 inspector values. SpeedOffset, AdditiveLayerColor and FadeBlackFactor are left
        // untouched, so runtime values for those persist.
        context.hdrGamma = hdrGamma;
        context.hdrMaxIntensity = hdrMaxIntensity;
        context.bloomThreshold = bloomThreshold;
        context.bloomIntensity = bloomIntensity;
        context.colorize = colorize;
        context.vignetteBeginRadius = vignetteBeginRadius;
        context.vignetteExpandRadius = vignetteExpandRadius;
        context.vignetteColor = vignetteColor;
        context.beginRadiusFactor = beginRadiusFactor;
        context.expandRadiusFactor = expandRadiusFactor;
        context.distanceFactor = distanceFactor;
    }
}
