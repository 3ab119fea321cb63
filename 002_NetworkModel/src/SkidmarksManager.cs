using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All tire marks of the scene in one double-buffered mesh: each registered wheel extends its own
/// strip with quads between its last and new contact points; the oldest quads are reused when the
/// buffer is full. Vertex colour alpha carries the mark's intensity.
/// </summary>
public class SkidmarksManager : MonoBehaviour
{
    public const int MaxQuads = 2048;

    public Material material;

    private static SkidmarksManager _instance;

    private DynamicMesh _mesh;
    private Vector3[] _vertices;
    private Color32[] _colors;
    private int _nextQuad;
    private bool _changed;
    private readonly List<Mark> _lastMarks = new List<Mark>();

    private struct Mark
    {
        public bool valid;
        public Vector3 left, right;
        public byte alpha;
    }

    public static SkidmarksManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameObject("SkidmarksManager").AddComponent<SkidmarksManager>();
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        _vertices = new Vector3[MaxQuads * 4];
        _colors = new Color32[MaxQuads * 4];
        var triangles = new int[MaxQuads * 6];
        for (int i = 0; i < MaxQuads; i++)
        {
            triangles[i * 6 + 0] = i * 4;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4;
            triangles[i * 6 + 4] = i * 4 + 2;
            triangles[i * 6 + 5] = i * 4 + 3;
        }
        _mesh = new DynamicMesh("Skidmarks");
        _mesh.SetPersistentVertices(_vertices);
        _mesh.SetPersistentColors(_colors);
        _mesh.SetPersistentTriangles(triangles);
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
        if (_mesh != null)
            _mesh.DestroyImmediate();
    }

    /// <summary>A new wheel strip; the id is passed to Add.</summary>
    public int RegisterWheel()
    {
        _lastMarks.Add(new Mark());
        return _lastMarks.Count - 1;
    }

    /// <summary>
    /// Extends the wheel's strip to point (on a surface with this normal), intensity 0..1, width in metres.
    /// restart begins a new strip at this point instead of joining the last one.
    /// </summary>
    public void Add(int wheelId, Vector3 point, Vector3 normal, float intensity, float width, bool restart)
    {
        Mark last = _lastMarks[wheelId];
        Vector3 dir = last.valid ? point - (last.left + last.right) * 0.5f : Vector3.forward;
        Vector3 side = Vector3.Cross(normal, dir).normalized * (width * 0.5f);
        Vector3 lift = normal.normalized * 0.02f;
        var mark = new Mark
        {
            valid = true,
            left = point - side + lift,
            right = point + side + lift,
            alpha = (byte)(Mathf.Clamp01(intensity) * 255f),
        };

        if (last.valid && !restart && side.sqrMagnitude > 0f)
        {
            int v = _nextQuad * 4;
            _vertices[v + 0] = last.left;
            _vertices[v + 1] = last.right;
            _vertices[v + 2] = mark.right;
            _vertices[v + 3] = mark.left;
            _colors[v + 0] = _colors[v + 1] = new Color32(0, 0, 0, last.alpha);
            _colors[v + 2] = _colors[v + 3] = new Color32(0, 0, 0, mark.alpha);
            _nextQuad = (_nextQuad + 1) % MaxQuads;
            _changed = true;
        }
        _lastMarks[wheelId] = mark;
    }

    private void LateUpdate()
    {
        if (_changed)
        {
            _mesh.SetDynamicVertices(_vertices);
            _mesh.SetDynamicColors(_colors);
            _changed = false;
        }
        if (material != null)
            Graphics.DrawMesh(_mesh.current, Matrix4x4.identity, material, gameObject.layer);
        _mesh.Swap();
    }
}
