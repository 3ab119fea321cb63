using UnityEngine;

/// <summary>
/// Two meshes used in turn for geometry rebuilt every frame: current is filled and drawn, then Swap
/// makes the other one current, so a mesh is not rewritten while the previous frame still draws it.
/// Persistent data goes to both meshes, dynamic data only to current.
/// </summary>
public class DynamicMesh
{
    private Mesh[] _meshes;
    private int _index;

    public DynamicMesh(string name)
    {
        _meshes = new Mesh[2];
        for (int i = 0; i < 2; i++)
        {
            _meshes[i] = new Mesh();
            _meshes[i].name = name + "." + i;
            _meshes[i].hideFlags = HideFlags.HideAndDontSave;
        }
    }

    /// <summary>Null once destroyed.</summary>
    public Mesh current
    {
        get { return _meshes != null ? _meshes[_index] : null; }
    }

    public void Swap()
    {
        _index = 1 - _index;
    }

    public void SetPersistentVertices(Vector3[] vertices)
    {
        foreach (var m in _meshes) m.vertices = vertices;
    }

    /// <summary>dynamic marks the meshes for frequent updates of this data.</summary>
    public void SetPersistentUv0(Vector2[] uv, bool dynamic = false)
    {
        foreach (var m in _meshes)
        {
            if (dynamic)
                m.MarkDynamic();
            m.uv = uv;
        }
    }

    public void SetPersistentUv1(Vector2[] uv)
    {
        foreach (var m in _meshes) m.uv2 = uv;
    }

    public void SetPersistentColors(Color32[] colors)
    {
        foreach (var m in _meshes) m.colors32 = colors;
    }

    /// <summary>Set after the vertices, which the indices refer to.</summary>
    public void SetPersistentTriangles(int[] triangles)
    {
        foreach (var m in _meshes) m.triangles = triangles;
    }

    public void SetDynamicVertices(Vector3[] vertices)
    {
        current.vertices = vertices;
    }

    public void SetDynamicUv0(Vector2[] uv)
    {
        current.uv = uv;
    }

    public void SetDynamicColors(Color32[] colors)
    {
        current.colors32 = colors;
    }

    public void DestroyImmediate()
    {
        if (_meshes == null)
            return;
        foreach (var m in _meshes)
            Object.DestroyImmediate(m);
        _meshes = null;
    }
}
