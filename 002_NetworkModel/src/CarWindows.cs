/*
 * Swaps a car's window mesh among four orientation variants by which side the rendering camera
 * sees it from, and applies a window tint through the MaterialSetuper. Awake runs Init, which
 * turns stored compact meshes into usable meshes and shows the front variant. Each
 * OnWillRenderObject then picks a variant by comparing the camera's local offset against four
 * stored slopes. Compress and CopyFrom move mesh data and slopes between instances.
 */
using System;
using UnityEngine;



[RequireComponent(typeof(MaterialSetuper))]
[ExecuteInEditMode]
public class CarWindows : MonoBehaviour, ICopyConstructible<CarWindows> {
    #region Enum definition

    public enum Orientation : int {
        Front=0,
        Back=1,
        Left=2,
        Right=3,
        Count
    }

    #endregion

    [SerializeField]
    private Mesh[] _meshes=new Mesh[(int)Orientation.Count];
    [SerializeField]
    private CarCompactMesh[] _compactMeshes = new CarCompactMesh[(int)Orientation.Count];
    [SerializeField]
    private CarVisualSettings _settings;

    [SerializeField]
    [HideInInspector]
    private float _k1;
    [SerializeField]
    [HideInInspector]
    private float _k2;
    [SerializeField]
    [HideInInspector]
    private float _k3;
    [SerializeField]
    [HideInInspector]
    private float _k4;
    
    /// <summary>
    /// Static, so all instances share one camera position, re-read only when the camera or frame
    /// number changes.
    /// </summary>
    private static int cacheCurrCameraInstanceID = -1;
    private static int cacheFrameCount = -1;

    private MeshFilter meshFilter;
    private Transform cacheTransform;
    private int selectedMesh;

    private MaterialSetuper materialSetuper;
    private static Vector3 cacheCameraPosition;

    void Awake() {
        Init();
    }

	void OnWillRenderObject() {
		Camera currentCamera = Camera.current;
        
		int currCameraInstanceID = currentCamera.GetInstanceID();
		int frameCount = Time.frameCount;
		if(currCameraInstanceID != cacheCurrCameraInstanceID || frameCount != cacheFrameCount) {
			cacheCurrCameraInstanceID=currCameraInstanceID;
			cacheFrameCount=frameCount;
            cacheCameraPosition = currentCamera.transform.position;
		}

        
        Matrix4x4 objectMatrix=cacheTransform.localToWorldMatrix;
        float dx = cacheCameraPosition.x - objectMatrix.m03;
        float dy = cacheCameraPosition.y - objectMatrix.m13;
        float dz = cacheCameraPosition.z - objectMatrix.m23;

        // Dotting the offset with the first and third matrix columns gives the camera's
        // coordinates along the object's local X and Z axes.
        float localDx = dx * objectMatrix.m00 + dy * objectMatrix.m10 + dz * objectMatrix.m20;
        float localDz = dx * objectMatrix.m02 + dy * objectMatrix.m12 + dz * objectMatrix.m22;


        int newMesh;
        // Each slope pair bounds a wedge; e.g. with _k1=1 and _k2=-1, a camera at local (0, 5)
        // gives 5>0 twice, so index 0 (Front). Outside both wedges, the sign of localDx picks
        // Right or Left, matching the Orientation values.
        if(localDz > localDx * _k1 && localDz > localDx * _k2) {
            newMesh = 0;
        } else if(localDz < localDx * _k3 && localDz < localDx * _k4) {
            newMesh = 1;
        } else if(localDx > 0f) {
            newMesh = 3;
        } else {
            newMesh = 2;
        }

        // The mesh is reassigned only when the variant changes.
        if(newMesh != selectedMesh) {
            meshFilter.sharedMesh=_meshes[newMesh];
            selectedMesh=newMesh;
        }
    }

    public void ApplySettings() {
        materialSetuper.color=_settings.windows.tint;
        materialSetuper.ApplyAll();
    }

    void Init() {

        //Convert saved mesh into not saved mesh
        if(_compactMeshes != null) {
            for(int i = 0; i < (int)Orientation.Count; i++) {
                // A null compact entry leaves the existing mesh in that slot.
                if(_compactMeshes[i] != null) {
                    _meshes[i] = _compactMeshes[i].mesh;
                }
            }
        }

        if(meshFilter == null) {
            meshFilter=GetComponent<MeshFilter>();
            if(meshFilter!=null) {
                meshFilter.sharedMesh=_meshes[(int)Orientation.Front];
            }
            // Matches the mesh just assigned, so the first render does not reassign it.
            selectedMesh=(int)Orientation.Front;
        }
        if(cacheTransform == null) {
            cacheTransform=transform;
        }
        if(materialSetuper == null) {
            materialSetuper=GetComponent<MaterialSetuper>();
        }
    }

    void OnDestroy() {
        for(int i = 0; i < (int)Orientation.Count; i++) {
            DestroyImmediate(_meshes[i]);
        }
    }

    public void Compress(Bounds bounds) {
        for(int i = 0; i < (int)Orientation.Count; i++) {
            // Afterwards only the compact copies hold the meshes; Init rebuilds _meshes from them.
            _compactMeshes[i]=new CarCompactMesh(_meshes[i], bounds);
            _meshes[i] = null;
        }
    }

    public void CopyFrom(CarWindows source) {
        // The array reference is shared, so a later Compress on either instance changes both.
        _compactMeshes=source._compactMeshes;

        // An existing _settings value is kept.
        if(_settings == null) {
            _settings=source._settings;
        }
            
        _k1 = source._k1;
        _k2 = source._k2;
        _k3 = source._k3;
        _k4 = source._k4;
    }
}
