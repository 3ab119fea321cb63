/*
 * Draws impostor quads for groups of scene objects, one combined mesh per camera context, and
 * hides real objects no context still needs. Awake loads the atlases, builds the material and
 * gives every renderer under the groups' targets a shared id. OnEnable builds the per-context
 * meshes and group contexts, and Start subscribes to the group triggers and activates group 0 in
 * each context. Each trigger fades the current group out and the next one in; LateUpdate advances
 * fades and rebuilds every context's quad batch.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ImpostorManager : MonoBehaviour {
    /// <summary>
    /// Order matters: group contexts are stored at the same index as their group, and a trigger
    /// advances to the next index.
    /// </summary>
    [SerializeField] List<ImpostorGroup> _impostorGroups;

    private static ImpostorManager _instance = null;
    private bool _enabled = false;
    /// <summary>
    /// Shared scratch buffers holding four vertices per quad, refilled for each context in turn by
    /// RenderImpostorsBatch.
    /// </summary>
    private static Vector3[] _verticesScratch = new Vector3[MaxImpostorCount * 4];
    private static Vector2[] _texcoordsScratch = new Vector2[MaxImpostorCount * 4];
    private static Color32[] _colorsScratch = new Color32[MaxImpostorCount * 4];
    /// <summary>
    /// Static queues reused by every batch; RenderImpostorsBatch clears them on entry, so their
    /// contents only matter within one call.
    /// </summary>
    private static ImpostorQueue _impostorGroup1_front = new ImpostorQueue();
    private static ImpostorQueue _impostorGroup1_back = new ImpostorQueue();
    private static ImpostorQueue _impostorGroup2_front = new ImpostorQueue();
    private static ImpostorQueue _impostorGroup2_back = new ImpostorQueue();
    private Texture2D _atlas;
    private Texture2D _atlasAlpha;
    private Material _material;

    /// <summary>
    /// Indexed by the ids handed to groups in Awake; each entry is one GameObject that has a
    /// Renderer.
    /// </summary>
    private List<SceneObject> _sceneGameObjects;

    /// <summary>
    /// Per-camera-context state: its own batch object and mesh, one ImpostorGroupContext per group,
    /// and one visibility flag per scene object id.
    /// </summary>
    private class Context
    {
        public GameObject impostorBatchGameObject;
        public MeshFilter impostorBatchMeshFilter;
        public DynamicMesh mesh;
        public ImpostorGroupContext[] impostorGroupContexts;
        public bool[] sceneVisibility;

        /// <summary>
        /// The group this context currently shows; Enable sets it and triggers advance it.
        /// </summary>
        public ImpostorGroupContext currentImpostorGroupContext;

        public void Cleanup()
        {
            Object.DestroyImmediate(impostorBatchGameObject);
            mesh.DestroyImmediate();
        }
    }

    private Context[] _contextArray;

    /// <summary>
    /// Fixed-size list of up to 40 impostors; Clear only resets the count, and a 41st Push writes
    /// past the array and throws IndexOutOfRangeException.
    /// </summary>
    private class ImpostorQueue
    {
        int insertIndex;
        public Impostor[] impostors = new Impostor[MaxImpostorCount];
        public int Count
        {
            get
            {
                return insertIndex;
            }
        }

        public void Push(Impostor impostor)
        {
            impostors[insertIndex] = impostor;
            insertIndex++;
        }

        public void Clear()
        {
            insertIndex = 0;
        }
    }

    /// <summary>
    /// Builds the quad list for one context from at most two visible group contexts. Each group's
    /// impostors are split into a front run and a back run at the first drop in SegmentIndex. The
    /// front runs are merged from their ends and the back runs from their starts, each step taking
    /// the larger SegmentIndex with group 1 winning ties, and every quad carries its group's tint.
    /// </summary>
    private void RenderImpostorsBatch(Context context)
    {
        ImpostorGroupContext visibleGroup1 = null;
        ImpostorGroupContext visibleGroup2 = null;

        _impostorGroup1_front.Clear();
        _impostorGroup1_back.Clear();
        _impostorGroup2_front.Clear();
        _impostorGroup2_back.Clear();

        foreach (var impostorGroupContext in context.impostorGroupContexts)
        {
            if (!impostorGroupContext.isVisible)
            {
                continue;
            }

            if (visibleGroup1 == null)
            {
                visibleGroup1 = impostorGroupContext;
            }
            else if (visibleGroup2 == null)
            {
                visibleGroup2 = impostorGroupContext;
            }
            else
            {
                // A third visible group is still processed: because visibleGroup2 is already set,
                // its impostors land in group 2's queues and take group 2's tint.
                Debug.LogError("More than 2 impostor groups provided for rendering. Unexpected situation!");
            }

            ImpostorQueue curQueue = visibleGroup2 == null ? _impostorGroup1_front : _impostorGroup2_front;

			// Split example: segment indices 2, 5, 7, 1, 3 put 2, 5, 7 in the front queue and 1, 3
			// in the back queue, and once switched the back queue is kept for the rest.
			int frontImpostorId = -1;
            foreach (var impostor in impostorGroupContext.owner.Impostors)
			{
				if(frontImpostorId > impostor.SegmentIndex)
                {
                    curQueue = visibleGroup2 == null ? _impostorGroup1_back : _impostorGroup2_back;
                }
                frontImpostorId = impostor.SegmentIndex;
				
                curQueue.Push(impostor);
            }
        }

        int count = 0;

        // Walking from the last entries writes higher segment indices first; fronts 2, 5 and 4, 6
        // come out as 6, 5, 4, 2.
        int fgIndex1 = _impostorGroup1_front.Count - 1;
        int fgIndex2 = _impostorGroup2_front.Count - 1;
        while (fgIndex1 >= 0 || fgIndex2 >= 0)
        {
            if (fgIndex1 >= 0 && (fgIndex2 < 0 || _impostorGroup1_front.impostors[fgIndex1].SegmentIndex >= _impostorGroup2_front.impostors[fgIndex2].SegmentIndex))
            {
                _impostorGroup1_front.impostors[fgIndex1].PushQuad(visibleGroup1.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref count);
                fgIndex1--;
            }
            else
            {
                _impostorGroup2_front.impostors[fgIndex2].PushQuad(visibleGroup2.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref count);
                fgIndex2--;
            }
        }

        // Back queues are walked from their starts, still taking the larger SegmentIndex of the
        // two current heads at each step.
        int bgIndex1 = 0;
        int bgIndex2 = 0;
        while (bgIndex1 < _impostorGroup1_back.Count || bgIndex2 < _impostorGroup2_back.Count)
        {
            if (bgIndex1 < _impostorGroup1_back.Count &&
                (bgIndex2 >= _impostorGroup2_back.Count || _impostorGroup1_back.impostors[bgIndex1].SegmentIndex >= _impostorGroup2_back.impostors[bgIndex2].SegmentIndex))
            {
                _impostorGroup1_back.impostors[bgIndex1].PushQuad(visibleGroup1.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref count);
                bgIndex1++;
            }
            else
            {
                _impostorGroup2_back.impostors[bgIndex2].PushQuad(visibleGroup2.color, _verticesScratch, _texcoordsScratch, _colorsScratch, ref count);
                bgIndex2++;
            }
        }

        // clear into transparent
        for(int i = count; i < MaxImpostorCount * 4; i++)
        {
            // Only positions are reset; quads past count collapse to a point and draw nothing,
            // while their old uv and color values stay.
            _verticesScratch[i] = Vector3.zero;
        }

        context.mesh.Swap();
        context.mesh.SetDynamicVertices(_verticesScratch);
        context.mesh.SetDynamicUv0(_texcoordsScratch);
        context.mesh.SetDynamicColors(_colorsScratch);

        context.impostorBatchMeshFilter.sharedMesh = context.mesh.current;
    }
    
    /// <summary>
    /// Runs in edit mode too: fades advance only while playing, but every context's batch is
    /// rebuilt every frame.
    /// </summary>
    void LateUpdate()
    {
        for(int i = 0; i < _contextArray.Length; i++)
        {
            var context = _contextArray[i];
            if (Application.isPlaying)
            {
                foreach (var impostorGroupContext in context.impostorGroupContexts)
                {
                    impostorGroupContext.Update(Time.deltaTime);
                }
            }
            RenderImpostorsBatch(context);
        }
    }
    
    /// <summary>
    /// The sender is an ImpostorGroupContext. A trigger from group i fades it out and fades in
    /// group i+1 for that context. From the last group, current is set to that last group and
    /// nothing is activated: with 3 groups, index 1 activates 2, while index 2 leaves 2 current.
    /// </summary>
    void OnImpostorGroupTriger(object sender, System.EventArgs args)
    {
        var impostorGroupContext = (ImpostorGroupContext)sender;
        impostorGroupContext.Deactivate(true);
        
        int curGroupIndex  = _impostorGroups.IndexOf(impostorGroupContext.owner);
        curGroupIndex ++;

        int contextId = impostorGroupContext.CameraContextIndex;
        if(curGroupIndex < _impostorGroups.Count)
        {
            _contextArray[contextId].currentImpostorGroupContext = _contextArray[contextId].impostorGroupContexts[curGroupIndex];
            _contextArray[contextId].currentImpostorGroupContext.Activate(true);
        }
        else
        {
            _contextArray[contextId].currentImpostorGroupContext = _contextArray[contextId].impostorGroupContexts[_impostorGroups.Count - 1];
        }
    }
    
    /// <summary>
    /// Recomputes layer and renderer state for each changed id from contexts 0 and 1, treating
    /// context 1 as hidden when there is only one context. Layers: visible in neither gives 24,
    /// only 0 gives 21, only 1 gives 22, both give 23.
    /// </summary>
    public void SetSceneGameObjectsVisibility(int cameraContextIndex, int[] gameObjectIds, bool visibility)
    {
        Context targetContext = _contextArray[cameraContextIndex];
        
        for(int i = 0; i < gameObjectIds.Length; i++)
        {
            int gameObjectId = gameObjectIds[i];
            // Unchanged ids are skipped, so repeating a call with the same value leaves layers
            // alone.
            if(targetContext.sceneVisibility[gameObjectId] == visibility)
                continue;
            targetContext.sceneVisibility[gameObjectId] = visibility;

            bool hasVisibleContexts0 = _contextArray[0].sceneVisibility[gameObjectId];
            bool hasVisibleContexts1 = _contextArray.Length == 1 ? false : _contextArray[1].sceneVisibility[gameObjectId];

            if(!hasVisibleContexts0 && !hasVisibleContexts1)
            {
                _sceneGameObjects[gameObjectId].gameObject.layer = 24;
            }
            else if(hasVisibleContexts0 && !hasVisibleContexts1)
            {
                _sceneGameObjects[gameObjectId].gameObject.layer = 21;
            }
            else if(!hasVisibleContexts0 && hasVisibleContexts1)
            {
                _sceneGameObjects[gameObjectId].gameObject.layer = 22;
            }
            else
            {
                _sceneGameObjects[gameObjectId].gameObject.layer = 23;
            }
            // The renderer is switched off only when no context shows the object; entries without
            // a MeshRenderer only change layer.
            if(!hasVisibleContexts0 && !hasVisibleContexts1)
            {
                if(_sceneGameObjects[gameObjectId].renderer != null)
                    _sceneGameObjects[gameObjectId].renderer.enabled = false;
            }
            else
            {
                if(_sceneGameObjects[gameObjectId].renderer != null)
                    _sceneGameObjects[gameObjectId].renderer.enabled = true;
            }
        }
    }

    private struct SceneObject
    {
        public GameObject gameObject;
        public MeshRenderer renderer;
    }

    public static ImpostorManager Instance { get { return _instance; } private set { _instance = value; } }
    public List<ImpostorGroup> ImpostorGroups { get { return _impostorGroups; } set { _impostorGroups = value; } }

    private GameObject[] _currentImpostorGroups = new GameObject[2];
    /// <summary>
    /// Returns the same two-slot array on every read and overwrites it each time; slots for
    /// contexts that do not exist stay null.
    /// </summary>
    public GameObject[] CurrentImpostorGroups
    {
        get
        {
            _currentImpostorGroups[0] = null;
            _currentImpostorGroups[1] = null;

            if (_contextArray != null)
            {
                for (int i = 0; i < _contextArray.Length; i++)
                {
                    _currentImpostorGroups[i] = _contextArray[i].currentImpostorGroupContext.owner.gameObject;
                }
            }

            return _currentImpostorGroups;
        }
    }

    
    /// <summary>
    /// Awake runs before OnEnable, so the scene object list built here exists when
    /// CreateGfxResources sizes sceneVisibility.
    /// </summary>
    void Awake()
    {
        Instance = this;
        
        // Quality picks the SD or HD subfolder, and the Resources path segment is stripped before
        // the RGB and alpha atlases are loaded.
        string path = savedDirPath + (QualityManager.instance().IsSD ? "/SD" : "/HD");
        path = path.Replace("Scenes/Static/Generated/Resources/", string.Empty);
        
        _atlas = ResourcesLoader.Load(path + "/ImpostorAtlasRGB") as Texture2D;
        _atlasAlpha = ResourcesLoader.Load(path + "/ImpostorAtlasAlpha") as Texture2D;

        // The shader is cached in a static field, so Shader.Find runs only while that field is
        // null.
        if(ImpostorShader == null)
        {
            ImpostorShader = Shader.Find("Impostor/Impostor");
        }

        _material = new Material(ImpostorShader);

        _material.SetTexture("_MainTex", _atlas);
        _material.SetTexture("_AlphaTex", _atlasAlpha);
        // DontSave keeps the runtime material out of saved scenes; OnDestroy destroys it.
        _material.hideFlags = HideFlags.DontSave;
        
        // create scene objects list
        _sceneGameObjects = new List<SceneObject>();
        // Maps each renderer's GameObject to its id, so an object reached through several groups
        // or targets gets one entry, while each group still lists the id every time it reaches it.
        var scene2DATA = new Dictionary<GameObject, int>();
        if(_impostorGroups != null)
        {
            foreach(var group in _impostorGroups)
            {
                if (group.ImpostorTargets == null)
                {
                    continue;
                }
                var idList = new List<int>();
                foreach(var impostorTarget in group.ImpostorTargets)
                {
                    if(impostorTarget.GameObject == null)
					{
                        continue;
                    }
                    var renderers = impostorTarget.GameObject.GetComponentsInChildren<Renderer>();
                    foreach(var r in renderers)
                    {
                        var obj = r.gameObject;
                        int id;
                        if(!scene2DATA.TryGetValue(obj, out id))
                        {
                            id = _sceneGameObjects.Count;
                            // GetComponent can return null here for renderers that are not
                            // MeshRenderers. Later code skips this field when it is null.
                            _sceneGameObjects.Add(new SceneObject() {gameObject = obj, renderer = obj.GetComponent<MeshRenderer>()});
                            scene2DATA.Add(obj, id);
                        }
                        idList.Add(id);
                    }
                }
                // Groups whose ImpostorTargets is null are skipped and get no ids here.
                group.SetSceneGameObjectIds(idList.ToArray());
            }
        }
    }

    /// <summary>
    /// Unloads the atlases loaded in Awake, destroys the material and clears Instance.
    /// </summary>
    void OnDestroy()
    {
        if(_atlas)
        {
            Resources.UnloadAsset(_atlas);
            _atlas = null;
        }

        if(_atlasAlpha)
        {
            Resources.UnloadAsset(_atlasAlpha);
            _atlasAlpha = null;
        }
        
        DestroyImmediate(_material);

        Instance = null;
    }

    /// <summary>
    /// Graphics resources follow the component's enabled state: Disable's SetActive(false) releases
    /// them through OnDisable.
    /// </summary>
    void OnEnable()
    {
        CreateGfxResources();
    }

    void OnDisable()
    {
        ReleaseGfxResources();
    }

    void Start()
    {
        Enable();
    }

    /// <summary>
    /// Runs only in play mode, and only once until Disable is called. SetActive(true) runs first,
    /// so if the object was inactive, OnEnable rebuilds _contextArray before it is used. Each
    /// context then starts on group 0, activated without a fade, which needs at least one group.
    /// </summary>
    public void Enable()
    {
        if(Application.isPlaying && _enabled == false)
        {
            _enabled = true;
            gameObject.SetActive(true);
            if(_impostorGroups != null)
            {
                foreach(var impostorGroup in _impostorGroups)
                {
                    impostorGroup.OnTriger += OnImpostorGroupTriger;
                }

                foreach(var context in _contextArray)
                {
                    context.currentImpostorGroupContext = context.impostorGroupContexts[0];
                    context.currentImpostorGroupContext.Activate(false);
                }
            }
        }
    }

    /// <summary>
    /// Reverses Enable: removes the trigger handlers and deactivates every group context without a
    /// fade, each passing true to its group's SetSceneGameObjectsVisibility, then deactivates the
    /// GameObject.
    /// </summary>
    public void Disable()
    {
        if (_enabled)
        {
            if (_impostorGroups != null)
            {
                foreach (var impostorGroup in _impostorGroups)
                {
                    impostorGroup.OnTriger -= OnImpostorGroupTriger;
                }

                for(int i = 0; i < _contextArray.Length; i++)
                {
                    var context = _contextArray[i];
                    for(int j = 0; j < context.impostorGroupContexts.Length; j++)
                    {
                        context.impostorGroupContexts[j].Deactivate(false);
                    }
                }
            }
            gameObject.SetActive(false);
            _enabled = false;
        }
    }
    
    /// <summary>
    /// Rebuilds the contexts so a changed PostProcessor context count takes effect; does nothing
    /// before the first build.
    /// </summary>
    public void NotifyCameraModeChanged()
    {
        if(_contextArray != null)
        {
            ReleaseGfxResources();
            CreateGfxResources();
        }
    }
    
	/// <summary>
	/// Caps quads per batch and sizes the scratch buffers, the queues and the index buffer.
	/// </summary>
	private const int MaxImpostorCount = 40;
    static Shader ImpostorShader = null;

    /// <summary>
    /// Builds one context per PostProcessor context, or a single context when there is no
    /// PostProcessor.
    /// </summary>
    void CreateGfxResources()
    {
        int contextCount = PostProcessor.instance ? PostProcessor.instance.ContextCount : 1;

        // fill mesh params for max possbible impostors amount
        int[] triangles = new int[MaxImpostorCount * 6];
        // Quad i uses vertices 4i to 4i+3 as triangles (0,1,2) and (1,0,3), so for i = 1 the
        // indices are 4, 5, 6, 5, 4, 7.
        for (int i = 0; i < MaxImpostorCount; ++i)
        {
            triangles[i * 6 + 0] = i * 4 + 0;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4 + 1;
            triangles[i * 6 + 4] = i * 4 + 0;
            triangles[i * 6 + 5] = i * 4 + 3;

            for (int j = 0; j < 4; ++j)
            {
                _verticesScratch[i * 4 + j] = Vector3.zero;
                _texcoordsScratch[i * 4 + j] = Vector2.zero;
                _colorsScratch[i * 4 + j] = new Color32(0, 0, 0, 0);
            }
        }

        _contextArray = new Context[contextCount];

        for(int i = 0; i < _contextArray.Length; ++i)
        {
            Context context = new Context();
            context.mesh = new DynamicMesh("ImpostorsBatch" + i);
            context.mesh.SetPersistentVertices(_verticesScratch);
            context.mesh.SetPersistentUv0(_texcoordsScratch);
            context.mesh.SetPersistentColors(_colorsScratch);
            context.mesh.SetPersistentTriangles(triangles);

            context.impostorBatchGameObject = new GameObject("ImpostorsBatch" + i);
            context.impostorBatchGameObject.hideFlags = HideFlags.HideAndDontSave;
            // Context 0's batch goes on layer 21 and any other context's on 22, the layers
            // SetSceneGameObjectsVisibility gives objects seen only in that context.
            context.impostorBatchGameObject.layer = i == 0 ? 21 : 22;
            context.impostorBatchMeshFilter = context.impostorBatchGameObject.AddComponent<MeshFilter>();
            var r = context.impostorBatchGameObject.AddComponent<MeshRenderer>();

            r.sharedMaterial = _material;

            context.impostorGroupContexts = new ImpostorGroupContext[_impostorGroups.Count];

            context.sceneVisibility = new bool[_sceneGameObjects.Count];
            for(int j = 0; j < context.sceneVisibility.Length; j++)
            {
                context.sceneVisibility[j] = true;
            }
            _contextArray[i] = context;
        }

        // Matches the all-visible start: 21 with one context and 23 with two, as
        // SetSceneGameObjectsVisibility would assign.
        int layerId = _contextArray.Length == 1 ? 21 : 23;
        for(int i = 0; i < _sceneGameObjects.Count; i++)
        {
            _sceneGameObjects[i].gameObject.layer = layerId;
            if(_sceneGameObjects[i].renderer != null)
                _sceneGameObjects[i].renderer.enabled = true;
        }

        // CreateContexts yields one context per camera context, and storing each at index i keeps
        // group order aligned with _impostorGroups for triggers.
        for(int i = 0; i < _impostorGroups.Count; i++)
        {
            var impostorGroup = _impostorGroups[i];
            var impostorGroupContexts = impostorGroup.CreateContexts(_contextArray.Length);
            for(int j = 0; j < _contextArray.Length; j++)
            {
                _contextArray[j].impostorGroupContexts[i] = impostorGroupContexts[j];
            }
        }
    }

    /// <summary>
    /// Cleanup destroys each batch object and mesh; nulling _contextArray makes a repeat call, and
    /// NotifyCameraModeChanged, do nothing.
    /// </summary>
    void ReleaseGfxResources()
    {
        if(_contextArray != null)
        {
            for(int i = 0; i < _contextArray.Length; ++i)
            {
                _contextArray[i].Cleanup();
                _contextArray[i] = null;
            }
            _contextArray = null;
        }
    }

    /// <summary>
    /// Folder that Awake builds the atlas load path from.
    /// </summary>
    [SerializeField] string savedDirPath;
}
