/*
 * Unity runtime helpers that share no state. One class turns engine lifecycle callbacks into C#
 * events. A ScriptableObject rebuilds textures on demand from a downsampled image and wavelet
 * data. A per-player camera stack applies queued push and pop requests once per frame. A
 * reflection-based injector fills attributed fields from providers registered by type and name.
 * The texture cache and the camera stack keep static state, so every caller works with the same
 * list or the same lazily created instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ApplicationEventDispatcher
{
    /// <summary>
    /// Component that turns engine messages into the dispatcher's events; each event is raised only
    /// when it has subscribers.
    /// </summary>
    public class InternalDispatcherBehaviour:MonoBehaviour{
        
        public ApplicationEventDispatcher dispatcher;
        
        /// <summary>
        /// Keeping the component across scene loads lets update and pause events keep flowing after
        /// a level change.
        /// </summary>
        void Awake(){
            DontDestroyOnLoad(this);
		}
		
		void Start(){

		}
		
		void Update(){
            // A component placed without a dispatcher finds one on its first frame rather than
            // waiting for a constructor to assign it.
            if(dispatcher == null){
                dispatcher = dependency.DependencyInjectionExt.ResolveType<ApplicationEventDispatcher>(this);
            }
			if(dispatcher.OnUpdate != null){
                dispatcher.OnUpdate(Time.deltaTime);
            }
		}
		
		void OnLevelWasLoaded(){
			if(dispatcher.OnLevelLoaded != null){
                dispatcher.OnLevelLoaded();
            }
		}
		
		/// <summary>
		/// Pause and resume are mapped to suspend and resume only on iPhone and Android players; on
		/// other platforms this message raises nothing.
		/// </summary>
		void OnApplicationPause(bool pause){
			RuntimePlatform platform = Application.platform;
			if(platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android){
                if(pause && dispatcher.OnSuspend != null){
					dispatcher.OnSuspend();
				}
				else if(!pause && dispatcher.OnResume != null){
					dispatcher.OnResume();
				}
            }
		}
		
		/// <summary>
		/// Quitting raises OnSuspend on every platform, so subscribers that save state on suspend
		/// also run on exit.
		/// </summary>
		void OnApplicationQuit(){
			
			if(dispatcher.OnSuspend != null){
				dispatcher.OnSuspend();
			}
		}
	}
	
	/// <summary>
	/// Component found or created by the constructor; coroutines started through this dispatcher
	/// run on it.
	/// </summary>
	private ApplicationEventDispatcherBehaviour behaviour;
	
	public event Action<float> OnUpdate;
	public event Action OnSuspend;
	public event Action OnResume;
	public event Action OnLevelLoaded;
	
	/// <summary>
	/// Runs once per type, so the log hook is registered a single time no matter how many
	/// dispatchers are built; only Error and Exception entries reach OnLogError.
	/// </summary>
	static ApplicationEventDispatcher(){
		Application.RegisterLogCallback((condition, stackTrace, type) =>
                {
					if (type == LogType.Error || type == LogType.Exception)
					{
						if (OnLogError != null)
						{
							OnLogError(condition, stackTrace, type);
						}
					}
				});		
	}
    public static event Application.LogCallback OnLogError;
    /// <summary>
    /// Reuses the first matching component in the loaded scenes or creates a new GameObject for it,
    /// then points it at this dispatcher, so the most recently constructed dispatcher is the one
    /// the component refers to.
    /// </summary>
    public ApplicationEventDispatcher(){
        behaviour = UnityEngine.Object.FindObjectOfType(typeof(ApplicationEventDispatcherBehaviour)) as ApplicationEventDispatcherBehaviour;
        if (behaviour == null){
            GameObject go = new GameObject("ApplicationEventDispatcher");
			behaviour = go.AddComponent<ApplicationEventDispatcherBehaviour>();
		}
        behaviour.dispatcher = this;
    }

    /// <summary>
    /// Lets code that is not a MonoBehaviour run coroutines; their lifetime is tied to the
    /// component's GameObject.
    /// </summary>
    public Coroutine StartCoroutine(IEnumerator routine){
        return behaviour.StartCoroutine(routine);
    }
	
}
/// <summary>
/// Serialized holder of a compressed texture; the texture property decodes it lazily and keeps the
/// result only through a weak reference.
/// </summary>
public class CompressedTexture : ScriptableObject {
    
    [SerializeField]
    private byte[] _downsampledImage;

    [SerializeField]
    private byte[] _waveletChain;

    [SerializeField]
    private string _name;

    [SerializeField]
    private string _sourceTextureGUID;

    [SerializeField]
    private int _quantization;

    [SerializeField]
    private TextureWrapMode _wrapMode;

    [SerializeField]
    private FilterMode _filterMode;

    [SerializeField]
    private int _width;

    [SerializeField]
    private int _height;

    /// <summary>
    /// Shared by all instances and built once, together with the material, the first time
    /// decompressMaterial is read.
    /// </summary>
    private static Texture2D _factorsTex;
    private static Material _decompressMaterial;

    /// <summary>
    /// Instances whose texture has been requested; used to rebuild render textures after device
    /// loss and to find entries to unload.
    /// </summary>
    private static List<CompressedTexture> _compressedTexturesList = new List<CompressedTexture>();
    private static Material decompressMaterial{
            get{
                if (_decompressMaterial == null){
                    Shader shader = Shader.Find("Hidden/DecompressWavelet");
                    _decompressMaterial = new Material(shader);
                    // A 2x2 point-filtered, repeating lookup texture; each texel holds one fixed
                    // combination of 1 and 0 channels that the decompress shader reads as
                    // _FactorsTex.
                    _factorsTex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                    _factorsTex.filterMode = FilterMode.Point;
                    _factorsTex.wrapMode = TextureWrapMode.Repeat;
                    _factorsTex.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
                    _factorsTex.SetPixel(1, 0, new Color(1f, 1f, 0, 0));
                    _factorsTex.SetPixel(0, 1, new Color(1f, 0, 1f, 0));
                    _factorsTex.SetPixel(1, 1, new Color(1f, 0, 0, 1f));
                    _factorsTex.Apply(false, true);
                    _decompressMaterial.SetTexture("_FactorsTex", _factorsTex);
                }
                return _decompressMaterial;
            }
        }

    /// <summary>
    /// A weak reference lets the garbage collector reclaim the decoded texture; a reclaimed or
    /// destroyed texture then reads as null, and UnloadUnusedAssets treats that as unused.
    /// </summary>
    private WeakReference _textureRef;

    private Texture _texture{
        get{
            if(_textureRef == null){
                return null;
            }
            // Texture is a UnityEngine.Object, so later null checks on this value also treat a
            // destroyed texture as null.
            return _textureRef.Target as Texture;
        }
        set{
            _textureRef = new WeakReference(value);
        }
    }

    /// <summary>
    /// Chooses the decode path for every instance: true decodes the downsampled image alone into a
    /// Texture2D, false rebuilds the full size through the wavelet shader.
    /// </summary>
    public static bool IsSD { get; set; }

    /// <summary>
    /// Only render textures that report they are no longer created are redrawn (see Restore); SD
    /// textures are skipped.
    /// </summary>
    public static void RestoreAfterGfxDeviceLost()
    {
        foreach (var tex in _compressedTexturesList)
        {
            tex.Restore();
        }
    }

    /// <summary>
    /// Linear search by reference; returns false for null or for a texture not produced by any
    /// tracked instance.
    /// </summary>
    public static bool Unload(Texture texture)
    {
        if (texture == null)
        {
            return false;
        }

        for (var i = 0; i < _compressedTexturesList.Count; ++i)
        {
            if (_compressedTexturesList[i]._texture == texture)
            {
                _compressedTexturesList[i].CleanUp();
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Entries are gathered first because CleanUp removes from _compressedTexturesList, which would
    /// break an index loop over that same list.
    /// </summary>
    public static void UnloadUnusedAssets()
    {
        List<CompressedTexture> unusedTextures = new List<CompressedTexture>();

        for (var i = 0; i < _compressedTexturesList.Count; ++i)
        {
            if (_compressedTexturesList[i]._texture == null)
            {
                unusedTextures.Add(_compressedTexturesList[i]);
            }
        }

        foreach (CompressedTexture texture in unusedTextures)
        {
            texture.CleanUp();
        }
    }

    /// <summary>
    /// Returns the cached texture while it is alive; otherwise registers this instance and decodes
    /// again.
    /// </summary>
    public Texture texture
    {
        get
        {
            if (_texture != null)
            {
                return _texture;
            }

            CompressedTextureListener.Touch();

            if (!_compressedTexturesList.Contains(this))
                _compressedTexturesList.Add(this);

            Texture texture = null;
            // In SD mode the wavelet bytes are dropped before decoding and the downsampled bytes
            // after it, so this instance keeps no serialized image data once it has decoded.
            if(IsSD){
                ReleaseImageData(ref _waveletChain);
                texture = CreateDecompressedTextureSD();
                ReleaseImageData(ref _downsampledImage);
            } else {
                texture = CreateDecompressedTextureHD();
            }
            // Wrap and filter modes are applied after decoding, so both paths share the stored
            // settings.
            texture.wrapMode = _wrapMode;
            texture.filterMode = _filterMode;
            _texture = texture;
            return _texture;
        }
    }

    /// <summary>
    /// Removes the instance from tracking, destroys its decoded texture, then unloads this asset.
    /// </summary>
    public void CleanUp()
    {
        if (_compressedTexturesList.Contains(this))
            _compressedTexturesList.Remove(this);

        if (_texture != null)
        {
            DestroyImmediate(_texture);
        }

        Resources.UnloadAsset(this);
    }

    public Texture2D CreateDecompressedTextureSD()
    {
        // The 4x4 size is only a placeholder; LoadImage resizes the texture to the encoded image
        // and marks it non-readable.
        var texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        texture.name = _name;
        texture.LoadImage(_downsampledImage, true);
        return texture;
    }

    public RenderTexture CreateDecompressedTextureHD()
    {
        // Full-size ARGB32 render target with no depth buffer; its contents come only from the
        // shader pass in DecompressTextureHD.
        RenderTexture result = new RenderTexture(_width, _height, 0, RenderTextureFormat.ARGB32);
        result.name = _name;
        result.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        DecompressTextureHD(result);
        return result;
    }

    /// <summary>
    /// Draws into an existing render texture, so Restore can refill the same object after device
    /// loss without allocating a new one.
    /// </summary>
    public void DecompressTextureHD(RenderTexture renderTexture)
    {
        // Existing contents are discarded because the blit overwrites every pixel.
        renderTexture.DiscardContents();

        // Low frequency downsampled image.
        var downsampledImage = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        downsampledImage.LoadImage(_downsampledImage, true);
        downsampledImage.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        // Clamp and point filtering make the shader read exact stored texels, with no blending
        // between neighbours or wrap-around at the edges.
        downsampledImage.wrapMode = TextureWrapMode.Clamp;
        downsampledImage.filterMode = FilterMode.Point;

        // All wavelet chain.
        var waveletChain = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        waveletChain.LoadImage(_waveletChain, true);
        waveletChain.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
        waveletChain.wrapMode = TextureWrapMode.Clamp;
        waveletChain.filterMode = FilterMode.Point;
        
        decompressMaterial.SetTexture("_WaveletTex", waveletChain);
        // Integer halving: a 512x256 texture sends (256, 128); an odd width of 513 also gives 256.
        decompressMaterial.SetVector("_FactorsTexScale", new Vector4(_width / 2, _height / 2, 0, 0));
        
        // The active render target is saved and put back so the blit does not change what later
        // rendering draws into.
        var prevRenderTexture = RenderTexture.active;
        RenderTexture.active = renderTexture;
        Graphics.Blit(downsampledImage, renderTexture, decompressMaterial);
        RenderTexture.active = prevRenderTexture;

        // Temporary source textures are destroyed right after the blit; the compressed byte arrays
        // stay intact for later restores.
        DestroyImmediate(waveletChain);
        DestroyImmediate(downsampledImage);
    }

    private void Restore()
    {
        // A Texture2D from the SD path fails the cast and is left untouched.
        var renderTexture = _texture as RenderTexture;
        if(renderTexture != null && (!renderTexture.IsCreated())){
            DecompressTextureHD(renderTexture);
        }
    }

    private void ReleaseImageData (ref byte[] data)
    {
        data = null;
    }
}
/// <summary>
/// Per-player stack of cameras where the top entry is the active view; requests are queued and
/// applied in Update.
/// </summary>
public class CamerasStack : MonoBehaviour {

    struct StackObject{
        public Camera camera;
        public Action onActivate;
        public Action onDeactivate;
    }
    /// <summary>
    /// One list per player; index 0 holds the player's main race camera, added in Init.
    /// </summary>
    private List<StackObject>[] stacks;
    /// <summary>
    /// Spare cameras, one per player, created disabled; SetCameraState moves one when the main
    /// camera is switched off.
    /// </summary>
    private Camera[] substitutors;

    private static CamerasStack instance;

    struct _Action{
        public Camera cam;
        public bool add;
        public Action onActivate;
        public Action onDeactivate;
    }

    /// <summary>
    /// Requests queued per player by Push and Pop and applied in order by the next Update, or at
    /// once when Push is called with forceUpdate.
    /// </summary>
    private List<_Action>[] actionsForPlayer;
    private bool inited = false;

    /// <summary>
    /// Creates the singleton on first use and makes sure the camera carries a CameraVirtualState,
    /// which is returned to the caller. playerId indexes arrays sized by Settings.SplitScreen at
    /// Init time: 0 only, or 0 and 1.
    /// </summary>
    public static CameraVirtualState Push(Camera cam, int playerId = 0, Action onActivate = null, Action onDeactivate = null, bool forceUpdate = false){
        if(instance == null){
            instance = new GameObject("__CamerasStack").AddComponent<CamerasStack>();
            instance.Init();
        }
        if(cam == null){
            Debug.Log("Null cam in stack");
            return null;
        }
        CameraVirtualState cvs = cam.GetComponent<CameraVirtualState>();
        if(cvs == null){
            cvs = cam.gameObject.AddComponent<CameraVirtualState>();
        }
        instance.actionsForPlayer[playerId].Add(new _Action{
            cam = cam,
            add = true,
            onActivate = onActivate,
            onDeactivate = onDeactivate
        });
        if(forceUpdate){
            instance.Update();
        }
        return cvs;
    }
    /// <summary>
    /// Queues a removal; nothing changes until Update runs.
    /// </summary>
    public static void Pop(Camera cam, int playerId = 0){
        if(instance == null){
            instance = new GameObject("__CamerasStack").AddComponent<CamerasStack>();
            instance.Init();
        }
        instance.actionsForPlayer[playerId].Add(new _Action{
                cam = cam,
                add = false
        });
    }

    /// <summary>
    /// Guarded so that both the static helpers and Start can call it while it runs only once.
    /// </summary>
    void Init(){
        if(inited){
            return;
        }
        inited = true;
        if(Settings.SplitScreen){
            stacks = new List<StackObject>[]{
                    new List<StackObject>(),
                    new List<StackObject>()
                };
            actionsForPlayer = new List<_Action>[]{
                    new List<_Action>(),
                    new List<_Action>()
                };
            substitutors = new Camera[]{
                    new GameObject("_subCam1").AddComponent<Camera>(),
                    new GameObject("_subCam2").AddComponent<Camera>()
                };
        }else{
            stacks = new List<StackObject>[]{
                    new List<StackObject>()
                };
            actionsForPlayer = new List<_Action>[]{
                    new List<_Action>()
                };
            substitutors = new Camera[]{
                    new GameObject("_subCam1").AddComponent<Camera>()
                };
        }
        // Seeds each stack with the race's main camera, so a player's stack is never empty unless
        // that base entry is popped.
        stacks[0].Add(new StackObject{camera = Race.Instance.MainCameras[0]});
        substitutors[0].enabled = false;
        if(Settings.SplitScreen){
            stacks[1].Add(new StackObject{camera = Race.Instance.MainCameras[1]});
            substitutors[1].enabled = false;
        }
        
    }
	void Start () {
        Init();
	}
    /// <summary>
    /// Calls onDeactivate only when the top camera's virtual state was true before being set to
    /// false.
    /// </summary>
    private void Deactivate(int playerId){
        var stack = stacks[playerId];
        var cameraDisabled = SetCameraState(stack[stack.Count - 1].camera, playerId, false);
        if(cameraDisabled){
            if(stack[stack.Count - 1].onDeactivate != null){
                stack[stack.Count - 1].onDeactivate();
            }
        }
    }
    /// <summary>
    /// Calls onActivate only when the top camera's virtual state was false before being set to
    /// true, so re-activating an already active camera fires nothing.
    /// </summary>
    private void Activate(int playerId){
        var stack = stacks[playerId];
        var cameraEnabled = SetCameraState(stack[stack.Count - 1].camera, playerId, true);
        if(!cameraEnabled){
            if(stack[stack.Count - 1].onActivate != null){
                stack[stack.Count - 1].onActivate();
            }
        }
    }
	// Update is called once per frame
	void Update () {
        for(int pI = 0; pI < actionsForPlayer.Length; pI++){
            var actionsList = actionsForPlayer[pI];
            var stack = stacks[pI];
            for(int i = 0; i < actionsList.Count; i++){
                var act = actionsList[i];
                // Popping the top entry deactivates it first; popping a lower entry just removes
                // it, with no callbacks.
                if(!act.add){
                    var ind = stack.FindIndex((StackObject so) => {
                            return so.camera == act.cam;
                        });
                    if(ind >= 0){
                        if(ind == stack.Count - 1){
                            Deactivate(pI);
                        }
                        stack.RemoveAt(ind);
                    }
                }else{
                    // Every push deactivates the current top. An existing entry for the camera is
                    // removed unless it sits at index 0, then the camera goes on top. Example:
                    // stack [main, A], push B gives [main, A, B] with A deactivated.
                    Deactivate(pI);
                    var ind = stack.FindIndex((StackObject so) => {
                            return so.camera == act.cam;
                        });
                    if(ind > 0){
                        stack.RemoveAt(ind);
                    }
                    stack.Add(new StackObject{
                            camera = act.cam,
                            onActivate = act.onActivate,
                            onDeactivate = act.onDeactivate
                        });
                }
            }
            // The new top is activated once per player, after that frame's queue is processed, and
            // the queue is then emptied.
            if(actionsList.Count > 0){
                Activate(pI);
                actionsList.Clear();
            }
        }
	}
    /// <summary>
    /// Assumes the singleton exists and the stack is not empty.
    /// </summary>
    public static Camera Top(int playerId = 0){
        var stack = instance.stacks[playerId];
        return stack[stack.Count - 1].camera;
    }

    /// <summary>
    /// Returns the camera's previous virtual state, or false when it has no CameraVirtualState.
    /// Callers use this to tell whether the state really changed.
    /// </summary>
    public static bool SetCameraState(Camera cam, int playerId, bool state){
        if(instance == null){
            instance = new GameObject("__CamerasStack").AddComponent<CamerasStack>();
            instance.Init();
        }
        bool retVal = false;
        var cvs = cam.GetComponent<CameraVirtualState>();
        if(cvs != null){
            retVal |= cvs.virtualState;
            cvs.virtualState = state;
        }
        var mainCam = Race.Instance.MainCameras[playerId];
        var substitutor = instance.substitutors[playerId];
        // For the main camera, each stage follower is asked for a substitute view, and its
        // transform is copied onto the main camera when enabling, or onto the spare camera when
        // disabling.
        if(cam == mainCam){
            var stages = StagesManager.CurrentStages();
            for(int i = 0; i < stages.Count; i++){
                var follower = stages[i].StageFollower(playerId);
                if(follower){
                    substitutor = state ? mainCam : substitutor;
                    var substituteCamera = follower.SubstituteCamera(substitutor);
                    if(substituteCamera){
                        substitutor.transform.position = substituteCamera.transform.position;
                        substitutor.transform.rotation = substituteCamera.transform.rotation;
                    }
                }
            }
        }else{           
            // Enabling any other camera copies its position and rotation onto the main camera and
            // then re-runs the post-processing context selection for this player.
            if(state){
                mainCam.transform.position = cam.transform.position;
                mainCam.transform.rotation = cam.transform.rotation;
                var ctx = PostProcessor.instance.SelectActiveContext(playerId);
                PostProcessor.instance.activeCamera = PostProcessor.instance.activeCamera;
                PostProcessor.instance.SelectActiveContext(ctx);
            }
        }
        return retVal;
    }
    /// <summary>
    /// Clears the static instance only if it points at this object, so the next static call builds
    /// a fresh stack.
    /// </summary>
    void OnDestroy(){
        if(instance == this){
            instance = null;
        }
    }
}
namespace dependency {
/// <summary>
/// Injects dependencies into class fields via runtime reflection.
/// Requires field with public attribute and all dependent classes are instantiated before injection.
/// </summary>
public class DependencyInjection
{		
	/// <summary>
	/// Attribute type that marks injectable fields; GetFields uses it to decide which fields to
	/// fill.
	/// </summary>
	protected Type dependencyAttr;
	/// <summary>
	/// One set shared by all injectors for cycle detection; the public Resolve methods clear it
	/// after a normal return.
	/// </summary>
	private static HashSet<Type> _historyScratch = new HashSet<Type>();    
    /// <summary>
    /// Reused lookup key so resolving a field does not allocate a new key on each call.
    /// </summary>
    private static Tuple<Type, string> _tupleScratch = new Tuple<Type, string>();
    private DependencyUnloader unloader;

    /// <summary>
    /// Providers keyed by type and name; the empty name is the default key.
    /// </summary>
    private System.Collections.Generic.Dictionary<Tuple<Type,string>, DependencyResolverProxy> providers =
        new System.Collections.Generic.Dictionary<Tuple<Type,string>, DependencyResolverProxy>();
    /// <summary>
    /// Maps each registered instance to its key so UnregisterInstance can find the provider without
    /// knowing the type or name.
    /// </summary>
    private System.Collections.Generic.Dictionary<object, Tuple<Type, string>> inst2name = 
        new System.Collections.Generic.Dictionary<object, Tuple<Type, string>>();

    /// <summary>
    /// Creates new dependency injection.
    /// </summary>
    public DependencyInjection()
    {
        dependencyAttr = typeof(DependencyAttribute);
    }

    /// <summary>
    /// Register proxy for supplied type.
    /// </summary>
    /// <typeparam name="T">Dependency to register.</typeparam>
    /// <param name="proxy">Provider.</param>
    public void Register<T>(DependencyResolverProxy proxy, string name = "")
    {
        initUnloader();
        // Dictionary.Add throws if the same type and name are already registered.
        providers.Add(Tuple.Create(typeof(T), name), proxy);
    }
    public void Register(Type t, DependencyResolverProxy proxy, string name = "")
    {
        initUnloader();
        providers.Add(Tuple.Create(t, name), proxy);
    }

    /// <summary>
    /// Register predefined instances as dependency.
    /// </summary>
    /// <typeparam name="T">Type of dependency to register.</typeparam>
    /// <param name="instance">Instance of dependency.</param>
    public void Register<T>(T instance, string name = "")
    {
        initUnloader();
        var key = Tuple.Create(typeof(T), name);
        // The reverse mapping is written before providers.Add, so a duplicate key throws with
        // inst2name already updated.
        inst2name[instance] = key;
        providers.Add(key, new InstancyProxy<T>(instance));
    }
    public void Register(object instance, Type t, string name = "")
    {
        initUnloader();
        var key = Tuple.Create(t, name);
        inst2name[instance] = key;
        providers.Add(key, new InstancyProxy<object>(instance));
    }
    /// <summary>
    /// Removes only the provider; any inst2name entry for an instance registered under this key
    /// stays.
    /// </summary>
    public void Unregister<T>(string name = "")
    {
        providers.Remove(Tuple.Create(typeof(T), name));
    }
    public void UnregisterInstance(object instance)
    {
        // Indexer lookup, so an instance never registered throws KeyNotFoundException.
        var key = inst2name[instance];
        Unregister(key._1, key._2);
        inst2name.Remove(instance);
    }
    public void Unregister(Type t, string name = "")
    {
        providers.Remove(Tuple.Create(t, name));
    }

    public void Register(Type t, DependencyResolverProxyDelegate delegateVar, string name = "")
    {
        Register(t, new DelegateProxy(delegateVar), name);
    }

    /// <summary>
    /// Resolve dependencies for suplied instance.
    /// </summary>
    /// <param name="dependent">Instance.</param>
	public void Resolve(System.Object dependent)
    {
        ResolveFields(dependent, dependent.GetType(), _historyScratch);
        _historyScratch.Clear();
    }
    public T Resolve<T>(string name = "", bool allowNull = false)
    {
        var res = (T)Resolve(typeof(T), name, typeof(T), _historyScratch, allowNull);
        _historyScratch.Clear();
        return res;
    }


    /// <summary>
    /// Tracks each type in the current resolution chain. A type met again on the same chain, such
    /// as A needing B that needs A with both proxies asking for injection, throws; siblings of the
    /// same type are allowed because the type is removed after its fields are filled.
    /// </summary>
    protected void ResolveFields(System.Object dependent, Type rootType, HashSet<Type> history)
    {
        Type dependentType = dependent.GetType();
        if (history.Contains(dependentType))
        {
            throw new Exception("Cyclic dependency detected " + dependentType + " while resolving root type " + rootType);
        }
        history.Add(dependentType);
        foreach (FieldInfo field in GetFields(dependentType))
        {
            string name;
            bool allowNull;
            if (processItem(dependent, field, out name, out allowNull))
                field.SetValue(dependent, Resolve(field.FieldType, name, rootType, history, allowNull));
        }
        history.Remove(dependentType);
    }
    /// <summary>
    /// Called only for fields that carry the attribute, so attributes[0] exists. A field is filled
    /// when it is still null or when ReplaceNonNull is set; the attribute's Name picks the provider
    /// key.
    /// </summary>
    protected virtual bool processItem(object dependent, FieldInfo field, out string name, out bool allowNull)
    {
        allowNull = false;
        var attributes = (DependencyAttribute[])field.GetCustomAttributes(typeof(DependencyAttribute), true);
        if (attributes[0].ReplaceNonNull || field.GetValue(dependent) == null)
        {
            if (attributes[0].NotRequired)
                allowNull = attributes[0].NotRequired;
            name = attributes[0].Name;
            return true;
        }
        name = "";
        return false;
    }

    /// <summary>
    /// A missing provider throws unless allowNull is set, in which case the field gets null. When
    /// the proxy reports injection, the resolved object's own fields are filled before it is
    /// returned.
    /// </summary>
    protected System.Object Resolve(Type fieldType, string name, Type rootType, HashSet<Type> history, bool allowNull = false)
    {
        _tupleScratch._1 = fieldType;
        _tupleScratch._2 = name;
        DependencyResolverProxy proxy;
        if (!providers.TryGetValue(_tupleScratch, out proxy))
        {
            if(!allowNull){
                throw new Exception("Unable resolve " + fieldType + " " + name + " while resolving root type " + rootType);
            }
            return null;
        }
        bool injection;
        object resolved = proxy.Resolve(out injection);
        if (injection)
        {
            ResolveFields(resolved, rootType, history);
        }
        return resolved;
    }

    /// <summary>
    /// DeclaredOnly with recursion up BaseType collects private fields of base classes too, derived
    /// fields first; the recursion stops at a null base type.
    /// </summary>
    protected IEnumerable<FieldInfo> GetFields (Type type)
	{
		var result = new List<FieldInfo>();
		if (type == null)
        {
			return result;
		}
        const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public
            | BindingFlags.NonPublic | BindingFlags.Instance;
		var fields = type.GetFields(flags);
		foreach (var field in fields)
        {
			if (HasDependencyAttribute(field))
            {
                result.Add (field);
			}
		}
	    result.AddRange(GetFields(type.BaseType));
        return result;
	}

	protected bool HasDependencyAttribute(MemberInfo member)
    {
		return (member.GetCustomAttributes (dependencyAttr, true).Length) > 0;
	}

    /// <summary>
    /// Creates one DependencyUnloader GameObject per injector, on the first registration, and gives
    /// it this injector.
    /// </summary>
    private void initUnloader()
    {
        if (unloader == null)
        {
            var unloaderObject = new GameObject("DependencyUnloader");
            unloader = unloaderObject.AddComponent<DependencyUnloader>();
            unloader.toUnload = this;
        }
    }

    /// <summary>
    /// Empties both maps and nulls the reused key's fields; the unloader component is left in
    /// place.
    /// </summary>
    public void Clear()
    {
        Debug.Log("Clearing dependencies");
        providers.Clear();
        inst2name.Clear();
        _tupleScratch._1 = null;
        _tupleScratch._2 = null;
    }
}
}
