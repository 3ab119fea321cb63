/*
 * Bakes, per car, a ring of top-down shadow images at evenly spaced yaw angles into one quarter of
 * a shared 2×2 atlas, then each frame supplies the data a shader needs to sample it.
 * InitCarShadowMap must run first: it builds the hidden orthographic camera via Init, renders
 * every yaw frame into a grid, blurs and downsamples it, copies it into the atlas slot and
 * captures the projection matrix. UpdateInternal then writes two atlas matrices for the
 * neighbouring yaw frames and a blend weight into the caller's shared arrays at this car's slot.
 * It also refreshes the shadow's world rectangle, clipping planes and visibility.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarShadow : MonoBehaviour
{
    private const float MaxVisibleDistance = 100f;

    private bool _visible = true;
    /// <summary>
    /// Camera carrier copied from the manager's shadow light; Init destroys any existing one before
    /// making a new one, and OnDestroy removes it.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private GameObject _lightInstance;
    private Camera _camera;

    /// <summary>
    /// Atlas layout set by InitCarShadowMap: _framesSize frames per row and column inside one slot,
    /// _framesCount yaw steps over 360°, and _indexX/_indexY the slot's UV offset (0 or 0.5).
    /// </summary>
    private int _framesSize;
    private int _framesCount;
    private int _shadowMapIndex;
    private float _indexX;
    private float _indexY;

    /// <summary>
    /// World-space XZ rectangle covering the shadow, at the car's height; UpdateVisibility tests
    /// its corners.
    /// </summary>
    private Vector3 _rectLb;
    private Vector3 _rectRt;

    /// <summary>
    /// Union of child mesh bounds, each taken in its mesh's own space, used as the car's
    /// local-space box.
    /// </summary>
    private Bounds _bounds;
    private Vector3 _boundsMin;
    private Vector3 _boundsMax;

    /// <summary>
    /// Light-camera-space rectangle corners from UpdateShadowGeometry, followed by their
    /// world-space images.
    /// </summary>
    private Vector3 _lb;
    private Vector3 _rt;
    private Vector3 _lt;
    private Vector3 _rb;

    private Vector3 _lbWorld;
    private Vector3 _rtWorld;
    private Vector3 _ltWorld;
    private Vector3 _rbWorld;

    private Vector3 _scale;

    /// <summary>
    /// Maps clip-space -1..1 to UV 0..1 in x and y.
    /// </summary>
    private Matrix4x4 _uvRangeMatrix;

    private Matrix4x4 _tempMatrix0;
    private Matrix4x4 _tempMatrix1;
    private Matrix4x4 _toCameraSpaceMatrix;
    private Matrix4x4 _viewMatrix;
    private Matrix4x4 _projMatrix;
    private Matrix4x4 _localToWorldMatrix;

    /// <summary>
    /// Tile transforms for the lower and upper yaw frame; starting from identity keeps the other
    /// elements fixed while only scale and offset are rewritten.
    /// </summary>
    private Matrix4x4 _scaleOffsetMatrix0 = Matrix4x4.identity;
    private Matrix4x4 _scaleOffsetMatrix1 = Matrix4x4.identity;

    private Vector3 _position;

    /// <summary>
    /// Last frame indices used for the tile matrices; -1 forces the first UpdateInternal to fill
    /// them.
    /// </summary>
    private int _paramPrev = -1;
    private int _param1Prev = -1;

    public bool Visible
    {
        get
        {
            return _visible;
        }
    }

    public CarDragRace CarDragRace
    {
        get;
        set;
    }

    public CarAmbient CarAmbient
    {
        get;
        set;
    }

    public Vector3 RectLb
    {
        get
        {
            return _rectLb;
        }
    }

    public Vector3 RectRt
    {
        get
        {
            return _rectRt;
        }
    }

    /// <summary>
    /// Four world-space planes (normal in xyz, offset in w) bounding the shadow strip; filled by
    /// UpdateShadowGeometry.
    /// </summary>
    public Vector4[] ShadowPlanes
    {
        get;
        private set;
    }

    public Camera Camera
    {
        get
        {
            return _camera;
        }
    }

    public int ShadowMapIndex
    {
        get
        {
            return _shadowMapIndex;
        }
    }

    /// <summary>
    /// Builds the hidden light camera and the car's bounds; called from InitCarShadowMap, so
    /// CarDragRace must already be set and the manager's ShadowLight present.
    /// </summary>
    private void Init()
    {
        if (_lightInstance != null)
        {
            DestroyImmediate(_lightInstance);
        }
        _lightInstance = Instantiate(CarShadowManager.Instance.ShadowLight.gameObject, transform.position, CarShadowManager.Instance.ShadowLight.transform.rotation);
        _lightInstance.hideFlags = HideFlags.HideAndDontSave;
        // Make camera look forward, so the we can use the right vector of the rotation as the right vector
        _lightInstance.transform.rotation = Quaternion.LookRotation(_lightInstance.transform.forward, Vector3.up);
        _lightInstance.name = "_CarShadowLight_" + name;
        // Only the copied transform is wanted; the Light component is removed and a Camera takes
        // its place.
        DestroyImmediate(_lightInstance.GetComponent<Light>(), true);

        _camera = _lightInstance.gameObject.AddComponent<Camera>();
        // Nothing is cleared per render, so each viewport cell drawn in InitCarShadowMap keeps the
        // others; the depth range -4..4 around the car and size 2.75 bound what gets captured.
        _camera.clearFlags = CameraClearFlags.Nothing;
        _camera.backgroundColor = Color.clear;
        _camera.orthographic = true;
        _camera.orthographicSize = 2.75f;
        _camera.farClipPlane = 4;
        _camera.nearClipPlane = -4;
        _camera.depth = 1000;
        // Disabled so it renders only through explicit Render calls, and only objects on the
        // VelocityPass layer are drawn.
        _camera.enabled = false;
        _camera.cullingMask = 1 << LayerMask.NameToLayer("VelocityPass");

        MeshFilter[] meshFilters = CarDragRace.gameObject.GetComponentsInChildren<MeshFilter>();
        _bounds = meshFilters[0].sharedMesh.bounds;
        foreach (MeshFilter meshFilter in meshFilters)
        {
            // Meshes carrying ProjectOnRoad are left out of the box.
            if (meshFilter.sharedMesh != null && meshFilter.GetComponent<ProjectOnRoad>() == null)
            {
                _bounds.Encapsulate(meshFilter.sharedMesh.bounds);
            }
        }
        _boundsMin = _bounds.min;
        _boundsMax = _bounds.max;

        ShadowPlanes = new Vector4[4];
    }

    /// <summary>
    /// Gizmos appear only while the manager's Debug flag is on: bounds in car space, then the world
    /// rectangle in green.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!(CarShadowManager.Instance && CarShadowManager.Instance.Debug))
        {
            return;
        }
        Gizmos.color = Color.blue;
        Gizmos.matrix = base.gameObject.transform.localToWorldMatrix;
        Gizmos.DrawWireCube(_bounds.center, _bounds.size);
        Gizmos.color = Color.red;
        Gizmos.DrawCube(_boundsMin, new Vector3(0.2f, 0.2f, 0.2f));
        Gizmos.DrawCube(_boundsMax, new Vector3(0.2f, 0.2f, 0.2f));
        Gizmos.matrix = Matrix4x4.identity;

        if (Visible)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube((_rectLb + _rectRt) / 2, _rectRt - _rectLb);
        }
    }

    /// <summary>
    /// Scratch corner array shared by every instance; each UpdateShadowGeometry call refills all
    /// eight entries before reading them.
    /// </summary>
    private static Vector3[] _corners = new Vector3[8];

    /// <summary>
    /// Writes this car's slot in the caller's shared arrays: matrices at 2*index and 2*index+1,
    /// positions and shadowParams at index. Returns early until Init has created the light
    /// instance.
    /// </summary>
    public void UpdateInternal(Matrix4x4[] matrices, Vector4[] positions, Vector4[] shadowParams)
    {
        if (_lightInstance == null)
        {
            return;
        }

        _localToWorldMatrix = transform.localToWorldMatrix;
        // Translation column of the matrix, the car's world position; the light camera follows it
        // but keeps its own rotation.
        _position = new Vector3(_localToWorldMatrix.m03, _localToWorldMatrix.m13, _localToWorldMatrix.m23);
        _lightInstance.transform.position = _position;

        float y = transform.eulerAngles.y;

        // Fractional frame index from the yaw. With 16 frames (22.5° each) and yaw 100°, degs is
        // 4.44, so frames 4 and 5 blend with weight 0.44; at yaw 350°, ind1 is 16 and wraps to
        // frame 0.
        float degs = y / (360f / _framesCount);
        int ind0 = (int) degs;
        int ind1 = ind0 + 1;

        int i0 = ind0 % _framesCount;
        int i1 = ind1 % _framesCount;

        // x holds the blend weight between the two frames, y the car's ambient value.
        shadowParams[_shadowMapIndex] = new Vector4(degs - ind0, CarAmbient.Ambient);
        positions[_shadowMapIndex] = _position;

        // Tile matrices are rebuilt only when the frame index changes. Scale is 1/(2*framesSize)
        // because a slot is half the atlas; offset picks column i%framesSize and row i/framesSize
        // plus the slot offset. With framesSize 4, slot 3 and frame 6: scale 0.125, offset x
        // 0.25+0.5=0.75, y 0.125+0.5=0.625.
        if (ind0 != _paramPrev)
        {
            _scaleOffsetMatrix0.m00 = _scale.x;
            _scaleOffsetMatrix0.m11 = _scale.y;
            _scaleOffsetMatrix0.m03 = _scale.x * (i0 % _framesSize) + _indexX;
            _scaleOffsetMatrix0.m13 = _scale.y * (i0 / _framesSize) + _indexY;
        }
        if (ind1 != _param1Prev)
        {
            _scaleOffsetMatrix1.m00 = _scale.x;
            _scaleOffsetMatrix1.m11 = _scale.y;
            _scaleOffsetMatrix1.m03 = _scale.x * (i1 % _framesSize) + _indexX;
            _scaleOffsetMatrix1.m13 = _scale.y * (i1 / _framesSize) + _indexY;
        }

        _paramPrev = ind0;
        _param1Prev = ind1;

        // Chains the light camera's view, the projection captured at bake time, the clip-to-UV
        // remap and each frame's tile transform into the two sampling matrices.
        _viewMatrix = _camera.worldToCameraMatrix;
        MathUtils.MatrixMultiply4x4(ref _projMatrix, ref _viewMatrix, ref _tempMatrix0);
        MathUtils.MatrixMultiply4x4(ref _uvRangeMatrix, ref _tempMatrix0, ref _tempMatrix1);
        MathUtils.MatrixMultiply4x4(ref _scaleOffsetMatrix0, ref _tempMatrix1, ref matrices[_shadowMapIndex * 2 + 0]);
        MathUtils.MatrixMultiply4x4(ref _scaleOffsetMatrix1, ref _tempMatrix1, ref matrices[_shadowMapIndex * 2 + 1]);

        UpdateShadowGeometry();
        UpdateVisibility();
    }

    /// <summary>
    /// Computes the shadow's extent as seen from the light camera, then its world-space clipping
    /// planes and XZ rectangle.
    /// </summary>
    private void UpdateShadowGeometry()
    {
        // Car local space to light camera space.
        MathUtils.MatrixMultiply4x4(ref _viewMatrix, ref _localToWorldMatrix, ref _toCameraSpaceMatrix);

        // calculate shadow bounds
        _corners[0] = _bounds.min;
        _corners[1] = new Vector3(_bounds.min.x, _bounds.max.y, _bounds.min.z);
        _corners[2] = new Vector3(_bounds.min.x, _bounds.max.y, _bounds.max.z);
        _corners[3] = new Vector3(_bounds.min.x, _bounds.min.y, _bounds.max.z);
        _corners[4] = _bounds.max;
        _corners[5] = new Vector3(_bounds.max.x, _bounds.min.y, _bounds.max.z);
        _corners[6] = new Vector3(_bounds.max.x, _bounds.min.y, _bounds.min.z);
        _corners[7] = new Vector3(_bounds.max.x, _bounds.max.y, _bounds.min.z);

        // Starting at zero keeps the camera-space origin, the car's pivot, inside the rectangle.
        _lb.x = 0;
        _lb.y = 0;
        _lb.z = 0;
        _rt.x = 0;
        _rt.y = 0;
        _rt.z = 0;

        for (int i = 0; i < _corners.Length; ++i)
        {
            // Only x and y matter here; the orthographic light view drops depth.
            float cameraSpaceX = _corners[i].x * _toCameraSpaceMatrix.m00 + _corners[i].y * _toCameraSpaceMatrix.m01 + _corners[i].z * _toCameraSpaceMatrix.m02 + _toCameraSpaceMatrix.m03;
            float cameraSpaceY = _corners[i].x * _toCameraSpaceMatrix.m10 + _corners[i].y * _toCameraSpaceMatrix.m11 + _corners[i].z * _toCameraSpaceMatrix.m12 + _toCameraSpaceMatrix.m13;

            _lb.x = Mathf.Min(cameraSpaceX, _lb.x);
            _lb.y = Mathf.Min(cameraSpaceY, _lb.y);
            _rt.x = Mathf.Max(cameraSpaceX, _rt.x);
            _rt.y = Mathf.Max(cameraSpaceY, _rt.y);
        }
        // Remaining two corners, all four at camera depth 0.
        _lt.x = _lb.x;
        _lt.y = _rt.y;
        _lt.z = 0;
        _rb.x = _rt.x;
        _rb.y = _lb.y;
        _rb.z = 0;

        Matrix4x4 unprojectMatrix = _camera.cameraToWorldMatrix;

        // World images of the camera-space points (rt.x,0,0) and (lt.x,0,0) on the camera's x
        // axis, passed to the y-plane projection below.
        Vector3 projectedRt = new Vector3(_rt.x * unprojectMatrix.m00 + unprojectMatrix.m03, _rt.x * unprojectMatrix.m10 + unprojectMatrix.m13, _rt.x * unprojectMatrix.m20 + unprojectMatrix.m23);
        Vector3 projectedLt = new Vector3(_lt.x * unprojectMatrix.m00 + unprojectMatrix.m03, _lt.x * unprojectMatrix.m10 + unprojectMatrix.m13, _lt.x * unprojectMatrix.m20 + unprojectMatrix.m23);

        MathUtils.MatrixMultiplyPointFast(ref _lbWorld, ref unprojectMatrix, ref _lb);
        MathUtils.MatrixMultiplyPointFast(ref _rtWorld, ref unprojectMatrix, ref _rt);
        MathUtils.MatrixMultiplyPointFast(ref _ltWorld, ref unprojectMatrix, ref _lt);
        MathUtils.MatrixMultiplyPointFast(ref _rbWorld, ref unprojectMatrix, ref _rb);

        // Each plane passes through one corner with its normal toward the opposite corner, so a
        // point lies inside the strip only when all four give a positive value; planes 0 and 1
        // bound left-right, 2 and 3 bottom-top. They are built before the following projection
        // calls, which take the corners by reference.
        Vector3 delta = _rtWorld - _ltWorld;
        ShadowPlanes[0] = new Vector4(delta.x, delta.y, delta.z, -MathUtils.Dot(ref _ltWorld, ref delta));
        delta = _ltWorld - _rtWorld;
        ShadowPlanes[1] = new Vector4(delta.x, delta.y, delta.z, -MathUtils.Dot(ref _rtWorld, ref delta));
        delta = _ltWorld - _lbWorld;
        ShadowPlanes[2] = new Vector4(delta.x, delta.y, delta.z, -MathUtils.Dot(ref _lbWorld, ref delta));
        delta = _lbWorld - _ltWorld;
        ShadowPlanes[3] = new Vector4(delta.x, delta.y, delta.z, -MathUtils.Dot(ref _ltWorld, ref delta));

        CarShadowUtils.ProjectVectorToYPlane(ref _rtWorld, ref projectedRt);
        CarShadowUtils.ProjectVectorToYPlane(ref _ltWorld, ref projectedLt);
        CarShadowUtils.ProjectVectorToYPlane(ref _rbWorld, ref projectedRt);
        CarShadowUtils.ProjectVectorToYPlane(ref _lbWorld, ref projectedLt);

        // Rectangle is the XZ min/max of the four corners, seeded from the left-bottom one, and
        // sits at the car's world height.
        _rectLb = _lbWorld;
        _rectRt = _lbWorld;

        _rectLb.x = Mathf.Min(_rbWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_rbWorld.z, _rectLb.z);
        _rectRt.x = Mathf.Max(_rbWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_rbWorld.z, _rectRt.z);

        _rectLb.x = Mathf.Min(_ltWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_ltWorld.z, _rectLb.z);
        _rectRt.x = Mathf.Max(_ltWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_ltWorld.z, _rectRt.z);

        _rectLb.x = Mathf.Min(_rtWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_rtWorld.z, _rectLb.z);
        _rectRt.x = Mathf.Max(_rtWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_rtWorld.z, _rectRt.z);

        _rectLb.y = _localToWorldMatrix.m13;
        _rectRt.y = _rectLb.y;
    }

    /// <summary>
    /// Light instance is hidden and unsaved, so it is destroyed explicitly with its owner.
    /// </summary>
    private void OnDestroy()
    {
        DestroyImmediate(_lightInstance);
    }

    /// <summary>
    /// Player car keeps its previous state; with no main camera every shadow counts as visible.
    /// </summary>
    private void UpdateVisibility()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            _visible = true;
            return;
        }
        if (this.CarDragRace.isPlayerCar)
        {
            return;
        }

        _visible = true;
        Transform mainCameraTransform = camera.transform;
        if ((_position - mainCameraTransform.position).magnitude > MaxVisibleDistance)
        {
            _visible = false;
            return;
        }

        // Plane through the camera facing forward. The rectangle corner farthest along the forward
        // x and z signs is tested; if even it lies behind, the whole rectangle does. For forward
        // (0.7,0,-0.7) the corner (rt.x, y, lb.z) is tested.
        Plane plane = new Plane(mainCameraTransform.forward, mainCameraTransform.position);
        if (plane.normal.x >= 0)
        {
            if (plane.normal.z >= 0)
            {
                _visible = plane.GetSide(_rectRt);
            }
            else
            {
                _visible = plane.GetSide(new Vector3(_rectRt.x, _rectRt.y, _rectLb.z));
            }
        }
        else
        {
            if (plane.normal.z >= 0)
            {
                _visible = plane.GetSide(new Vector3(_rectLb.x, _rectLb.y, _rectRt.z));
            }
            else
            {
                _visible = plane.GetSide(_rectLb);
            }
        }
    }

    /// <summary>
    /// Ping-pongs through a same-sized temporary using blur passes 1 and 2, so the result ends back
    /// in texture. The spread widens by one each iteration: BlurSize 1 with two iterations uses 1,
    /// then 2.
    /// </summary>
    private void BlurShadowMap(RenderTexture texture, Material blurMaterial)
    {
        RenderTexture temp = RenderTexture.GetTemporary(texture.width, texture.height, 0, texture.format);
        temp.filterMode = FilterMode.Bilinear;

        int pass = 0;
        for (int i = 0; i < CarShadowManager.Instance.BlurIterations; ++i)
        {
            float p = i * 1.0f;

            blurMaterial.SetVector("_Parameter", new Vector4(CarShadowManager.Instance.BlurSize + p, -CarShadowManager.Instance.BlurSize - p, 0, 0));
            Graphics.Blit(texture, temp, blurMaterial, 1 + pass);
            Graphics.Blit(temp, texture, blurMaterial, 2 + pass);
        }
        RenderTexture.ReleaseTemporary(temp);
    }
    /// <summary>
    /// Copies from the active render texture into target at the given pixel offset; callers set
    /// RenderTexture.active first.
    /// </summary>
    private static void ResolveToTexture(Rect sourceRect, int destX, int destY, Texture2D target)
    {
        target.ReadPixels(sourceRect, destX, destY);
    }

    /// <summary>
    /// Fills one atlas slot with transparent black. Slots form a 2×2 grid: index 0 at (0,0), 1 at
    /// (width,0), 2 at (0,height), 3 at (width,height).
    /// </summary>
    public static void ClearShadowMapSlot(int framesSize, int frameResolution, int shadowMapIndex, Texture2D shadowMapAtlas)
    {
        int textureWidth = frameResolution * framesSize;
        int textureHeight = frameResolution * framesSize;
        RenderTexture shadowRenderTexture = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32);
        // Active target is saved and restored so the caller's rendering state is unchanged.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = shadowRenderTexture;
        GL.Clear(false, true, new Color(0, 0, 0, 0));
        ResolveToTexture(
            new Rect(0, 0, textureWidth, textureHeight),
            shadowMapIndex % 2 * textureWidth, shadowMapIndex / 2 * textureHeight, shadowMapAtlas);
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(shadowRenderTexture);
    }

    /// <summary>
    /// Looked up once and shared by every instance.
    /// </summary>
    static Shader _shadowCasterShader = null;

    /// <summary>
    /// Bakes this car's frames into its atlas slot and prepares the state UpdateInternal needs;
    /// must run before it.
    /// </summary>
    public void InitCarShadowMap(int framesCount, int framesSize, int frameResolution, int shadowMapIndex, Texture2D shadowMapAtlas)
    {
        _shadowMapIndex = shadowMapIndex;
        // Slot offset in UV, 0 or 0.5 per axis, matching the 2×2 pixel layout used by
        // ResolveToTexture.
        _indexX = 0.5f * (_shadowMapIndex % 2);
        _indexY = 0.5f * (_shadowMapIndex / 2);
        _framesCount = framesCount;
        _framesSize = framesSize;

        _scale = new Vector3(1.0f / (_framesSize * 2), 1.0f / (_framesSize * 2), 1.0f);
        _uvRangeMatrix = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0.0f), Quaternion.identity, new Vector3(0.5f, 0.5f, 1.0f));

        Init();
        // To get the same depth values, now the car will be at position far away from everything
        Vector3 originalPosition = transform.position;
        Quaternion originalRotation = transform.rotation;
        RenderTexture previous = RenderTexture.active;
        Material blurMaterial = new Material(Shader.Find("Hidden/FastBlur"));
        int textureWidth = frameResolution * framesSize;
        int textureHeight = frameResolution * framesSize;
        // Frames render at twice the final resolution; the later Blit into the smaller texture
        // downsamples them.
        int blurTextureWidth = frameResolution * framesSize * 2;
        int blurTextureHeight = frameResolution * framesSize * 2;

        RenderTexture shadowRenderTexture = RenderTexture.GetTemporary(blurTextureWidth, blurTextureHeight, 0, RenderTextureFormat.ARGB32);
        shadowRenderTexture.filterMode = FilterMode.Bilinear;

        if (_shadowCasterShader == null)
        {
            _shadowCasterShader = Shader.Find("CarShadow/ShadowCaster");
        }
        // Every object drawn by the light camera uses the shadow caster shader.
        _camera.SetReplacementShader(_shadowCasterShader, string.Empty);

        try
        {
            _camera.targetTexture = shadowRenderTexture;
            // Car moves far below the scene with zero rotation so only it lands in the shadow
            // view; the finally block puts it back even if rendering throws.
            transform.position = new Vector3(originalPosition.x, -1000.0f, originalPosition.z);
            transform.rotation = Quaternion.identity;
            _lightInstance.transform.position = transform.position;

            RenderTexture.active = shadowRenderTexture;
            // One clear of colour and depth for the whole grid; the camera clears nothing, so
            // cells accumulate.
            GL.Clear(true, true, new Color(0, 0, 0, 0), 1);
            for (int y = 0; y < framesSize; ++y)
            {
                for (int x = 0; x < framesSize; ++x)
                {
                    Vector3 eulerAngles = transform.eulerAngles;
                    // Frame index x + y*framesSize sets the yaw: framesSize 4 with 16 frames puts
                    // cell (1,2) at index 9, 202.5°. UpdateInternal reads frames with the same
                    // column/row layout.
                    eulerAngles.y = (x + y * framesSize) * (360f / _framesCount);
                    transform.eulerAngles = eulerAngles;
                    // Viewport limited to this frame's cell of the grid.
                    _camera.rect = new Rect(x * 1.0f / framesSize, y * 1.0f / framesSize, 1.0f / framesSize, 1.0f / framesSize);
                    _camera.Render();
                }
            }

            BlurShadowMap(shadowRenderTexture, blurMaterial);

            RenderTexture temp = RenderTexture.GetTemporary(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32);
            temp.filterMode = FilterMode.Bilinear;
            Graphics.Blit(shadowRenderTexture, temp);

            RenderTexture.active = temp;
            ResolveToTexture(
                new Rect(0, 0, temp.width, temp.height),
                shadowMapIndex % 2 * textureWidth, shadowMapIndex / 2 * textureHeight, shadowMapAtlas);
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(temp);

        }
        finally
        {
            transform.rotation = originalRotation;
            transform.position = originalPosition;
            RenderTexture.ReleaseTemporary(shadowRenderTexture);
            DestroyImmediate(blurMaterial);
            // Projection captured here is the one UpdateInternal uses every frame.
            _projMatrix = _camera.projectionMatrix;
        }
    }
}
