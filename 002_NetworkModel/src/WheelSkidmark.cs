/*
 * Draws a skid trail behind a wheel as a ring-buffer strip mesh. OnEnable builds a fixed index
 * buffer of quads that join consecutive vertex pairs, plus wrap-around triangles. While the trail
 * is visible, LateUpdate derives a filtered alpha from the wheel-to-car speed ratio and adds a
 * left/right vertex pair at the wheel. It redraws the mesh every frame. insertPatch,
 * insertVertices and insertGuard share the write index. Each new pair is followed by a collapsed
 * guard pair that separates the newest end of the trail from the oldest, which is overwritten as
 * the buffer wraps.
 */
using UnityEngine;

[RequireComponent(typeof(CarX.WheelAccessor))]
public class WheelSkidmark : MonoBehaviour
{
    #region Variables

    [SerializeField] private Material _material;

    private const int MaxPatchCount = 2048;
    /// <summary>
    /// Allows 2049 vertex pairs: room for MaxPatchCount quads plus one more pair, with 6 indices
    /// per quad and 6 more for the wrap-around.
    /// </summary>
    private const int VertexCount = MaxPatchCount * 2 + 2;
    private const int IndexCount = MaxPatchCount * 3 * 2 + 3 * 2;
    private const float DistanceThreshold = 0.5f;
    private const float MsToKmh = 3.6f;
    private const float AlphaFilterTime = 0.2f;

    private float _alpha;

    private Mesh _mesh;
    private Vector3[] _positions;
    /// <summary>
    /// Next vertex slot to write; always even, and wraps to 0 at VertexCount.
    /// </summary>
    private int _insertIndexForVertex;
    private CarX.WheelAccessor _wheelAccessor;
    /// <summary>
    /// True when the next pair starts a new, unconnected trail segment.
    /// </summary>
    private bool _isFirstPatch = true;

    #endregion

    #region Public Methods

    public void Init(Material material)
    {
        _material = material;
    }

    #endregion

    #region Privare Methods

    void Awake()
    {
        _wheelAccessor = gameObject.GetComponent<CarX.WheelAccessor>();
    }

    void OnEnable()
    {
        _mesh = new Mesh();
        _mesh.MarkDynamic();

        _positions = new Vector3[VertexCount];

        var indices = new int[IndexCount];

        // Quad i joins pair i (2i, 2i+1) to pair i+1 (2i+2, 2i+3), so quad 0 uses vertices 0 to 3.
        for (int i = 0; i < MaxPatchCount; i++)
        {
            indices[i * 6 + 0] = i * 2;
            indices[i * 6 + 1] = i * 2 + 3;
            indices[i * 6 + 2] = i * 2 + 1;
            indices[i * 6 + 3] = i * 2;
            indices[i * 6 + 4] = i * 2 + 2;
            indices[i * 6 + 5] = i * 2 + 3;
        }

        // Add guard triangles
        indices[MaxPatchCount * 6 + 0] = MaxPatchCount * 2;
        // These join the last pair (4096, 4097) back to pair 0, closing the ring.
        indices[MaxPatchCount * 6 + 1] = 1;
        indices[MaxPatchCount * 6 + 2] = MaxPatchCount * 2 + 1;
        indices[MaxPatchCount * 6 + 3] = MaxPatchCount * 2;
        indices[MaxPatchCount * 6 + 4] = 0;
        indices[MaxPatchCount * 6 + 5] = 1;

        // All vertices start at the origin, so every triangle has zero area until pairs are
        // written, and re-enabling starts an empty trail.
        _mesh.vertices = _positions;
        _mesh.SetTriangles(indices, 0);
    }

    void OnDisable()
    {
        if (_mesh != null)
        {
            DestroyImmediate(_mesh);
            _mesh = null;
        }
    }

    void LateUpdate()
    {
        // Nothing is added while the car is stationary, but the existing trail is still drawn
        // below.
        if (_wheelAccessor.car.speedKMH > 0.001f)
        {
            float wheelSpeedKmh = MsToKmh * _wheelAccessor.wheel.w * _wheelAccessor.wheel.radius;
            float carSpeedKmh = _wheelAccessor.car.speedKMH;
            float wheelCarSpeedMax = Mathf.Max(wheelSpeedKmh, carSpeedKmh);
            float wheelCarSpeedMin = Mathf.Max(0.0001f, Mathf.Min(wheelSpeedKmh, carSpeedKmh));
            // Ratio of the faster to the slower of wheel surface speed and car speed, with the
            // slower floored to avoid division by zero. A wheel at 66 km/h on a car at 50 km/h
            // gives 1.32 and a target alpha of (1.32 - 1.1) * 2 = 0.44. A ratio of 1.1 or less
            // gives 0, and 1.6 or more gives 1.
            float accelSpeedValue = wheelCarSpeedMax / wheelCarSpeedMin;

            float targetAlpha = Mathf.Clamp01((accelSpeedValue - 1.1f) * 2.0f);
            // First-order filter: each frame alpha closes deltaTime/0.2 of the gap, which is 10%
            // at 20 ms frames.
            _alpha += (targetAlpha - _alpha) * Time.deltaTime / AlphaFilterTime;

            if (_alpha > 1.0f / 255.0f)
            {
                Transform wheelTransform = _wheelAccessor.transform;

                float scaleX = wheelTransform.localScale.x;

                Vector3 l = encodeVertex(wheelTransform.position, _alpha, 0.0f);
                // The right vertex sits one local-x-scale along the wheel's right axis from its
                // centre.
                Vector3 r = encodeVertex(wheelTransform.position + wheelTransform.right * scaleX, _alpha, 1.0f);

                insertPatch(l, r);

                _mesh.vertices = _positions;
                _mesh.RecalculateBounds(); // Need to recalc bounds
            }
            else
            {
                // Once alpha drops below one 8-bit step the trail breaks, and the next visible
                // pair starts a new segment.
                _isFirstPatch = true;
            }
        }

        Graphics.DrawMesh(_mesh, Matrix4x4.identity, _material, gameObject.layer);
    }

    /// <summary>
    /// The height is replaced by a signed alpha: the left edge (v 0) stores -alpha and the right
    /// edge (v 1) +alpha, so alpha 0.5 gives -0.5 and 0.5. Only x and z keep the position.
    /// </summary>
    private Vector3 encodeVertex(Vector3 position, float alpha, float texcoordV)
    {
        float texcoordVFunc = (2.0f * texcoordV - 1.0f) * alpha;
        return new Vector3(position.x, texcoordVFunc, position.z);
    }

    private void insertVertices(Vector3 l, Vector3 r)
    {
        _positions[_insertIndexForVertex + 0] = l;
        _positions[_insertIndexForVertex + 1] = r;

        _insertIndexForVertex += 2;

        if (_insertIndexForVertex == VertexCount)
        {
            _insertIndexForVertex = 0;
        }
    }

    /// <summary>
    /// Writes a collapsed pair at the write slot without advancing the index. It also collapses the
    /// pair after it onto the following pair's left vertex, so the quads linking the newest and
    /// oldest vertices have zero area. The next real pair overwrites this slot.
    /// </summary>
    private void insertGuard(Vector3 l)
    {
        _positions[_insertIndexForVertex + 0] = l;
        _positions[_insertIndexForVertex + 1] = l;

        int copyIndexFrom = _insertIndexForVertex + 2 == VertexCount ? 0 : _insertIndexForVertex + 2;
        int copyIndexTo = copyIndexFrom + 2 == VertexCount ? 0 : copyIndexFrom + 2;
        _positions[copyIndexFrom + 0] = _positions[copyIndexTo];
        _positions[copyIndexFrom + 1] = _positions[copyIndexTo];
    }

    private void insertPatch(Vector3 l, Vector3 r)
    {
        // The last written vertex, which is the right one of the newest pair, wrapping to the end
        // of the buffer.
        int previousInsertIndex = _insertIndexForVertex == 0 ? VertexCount - 1 : _insertIndexForVertex - 1;

        // The horizontal (x and z) distance from the previous right vertex is compared.
        if (new Vector2(_positions[previousInsertIndex].x - r.x, _positions[previousInsertIndex].z - r.z).magnitude < DistanceThreshold)
        {
            // Avoid too many insertions because of the small car moving
            return;
        }

        if (_isFirstPatch)
        {
            // Starting a segment writes a collapsed pair at the old end, then a collapsed pair at
            // l. Neither connecting quad has area, so the visible strip begins with the next pair.
            insertVertices(_positions[previousInsertIndex], _positions[previousInsertIndex]);
            insertVertices(l, l);
            insertVertices(l, r);

            _isFirstPatch = false;
        }
        else
        {
            insertVertices(l, r);
        }

        insertGuard(l);
    }


    #endregion

}
