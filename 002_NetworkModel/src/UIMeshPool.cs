/*
 * Pools Unity meshes of quad geometry in buckets of fixed vertex capacity, so UI code can reuse
 * them instead of building new meshes. The constructor fills one flat list of entries, grouped by
 * bucket records that each cover a contiguous run of slots for one capacity. Allocate hands out
 * the last free entry from the first bucket that is large enough and has stock left. Deallocate
 * writes the entry back into its bucket's run, or destroys it if it came from outside the pool.
 * Each entry cycles through three meshes that share its own vertex arrays.
 */
using UnityEngine;

public class UIMeshPool
{
    static UIMeshPool _instance = null;

    /// <summary>
    /// Lowered by AddMeshesToPool to the smallest bucket capacity, which is 16 after construction.
    /// </summary>
    int _minBufferSize = 2048;
    BetterList<Entry> _pool = new BetterList<Entry>(128);
    BetterList<TableEntry> _poolTable = new BetterList<TableEntry>(8);

    /// <summary>
    /// Free entries of a bucket sit at _pool slots startIndex through startIndex + count - 1.
    /// </summary>
    public class TableEntry
    {
        public int vertexCount;
        public int startIndex;
        public int count;
    }

    public class Entry
    {
        Mesh _currentMesh;
        int _meshIndex;

        /// <summary>
        /// Set writes to these meshes in turn: 0, 1, 2, 0, and so on.
        /// </summary>
        Mesh[] _meshBuffer = new Mesh[3];
        Vector3[] _vertices;
        Vector2[] _texcoord;
        Color32[] _colors;

        int _activeVertexCount;
        /// <summary>
        /// Stays -1 for entries made by Allocate when no bucket fits. Deallocate destroys those
        /// entries.
        /// </summary>
        int _poolIndex = -1;

        public int poolIndex
        {
            get { return _poolIndex; }
        }

        public Entry(int poolIndex, int vertexCount)
        {
            _poolIndex = poolIndex;

            _vertexCount = vertexCount;
            _texcoord = new Vector2[vertexCount];
            _colors = new Color32[vertexCount];
            _vertices = new Vector3[vertexCount];
            for (int i = 0; i < vertexCount; ++i)
                _vertices[i] = Vector3.zero;

            // Four vertices form one quad of six indices, so there are vertexCount / 2 * 3
            // indices. For example, 16 vertices give 24 indices, which is 4 quads.
            int[] triangles = new int[(vertexCount >> 1) * 3];
            int count = 0;
            for (int i = 0; i < triangles.Length; i += 6)
            {
                triangles[i] = count + 0;
                triangles[i + 1] = count + 1;
                triangles[i + 2] = count + 2;
                triangles[i + 3] = count + 2;
                triangles[i + 4] = count + 3;
                triangles[i + 5] = count + 0;
                count += 4;
            }

            _activeVertexCount = 0;
            for (int i = 0; i < 3; ++i)
            {
                Mesh mesh = new Mesh();
                mesh.name = "UIMeshPool.Mesh_" + vertexCount + "_" + i;
                mesh.vertices = _vertices;
                mesh.uv = _texcoord;
                mesh.colors32 = _colors;
                mesh.triangles = triangles;
                mesh.UploadMeshData(false);

                _meshBuffer[i] = mesh;
            }

            _currentMesh = _meshBuffer[0];
        }

        public Mesh currentMesh { get { return _currentMesh; } }

        public int capacity { get { return _vertexCount; } }
        int _vertexCount;

        public void Set(BetterList<Vector3> vertices, BetterList<Vector2> texcoord, BetterList<Color32> colors, bool recalculateBounds)
        {
            // Each call moves to the next mesh in the cycle before writing.
            ++_meshIndex;
            if (_meshIndex == _meshBuffer.Length)
                _meshIndex = 0;

            _currentMesh = _meshBuffer[_meshIndex];

            Vector3[] vertexBuffer = vertices.buffer;
            Vector2[] texBuffer = texcoord.buffer;
            Color32[] colorBuffer = colors.buffer;

            // Bounds use only x and y; z is fixed at 0 for both min and max.
            if (recalculateBounds)
            {
                float minX = vertexBuffer[0].x;
                float maxX = minX;
                float minY = vertexBuffer[0].y;
                float maxY = minY;

                for (int i = 0; i < vertices.size; ++i)
                {
                    var v = vertexBuffer[i];
                    _vertices[i] = v;
                    _texcoord[i] = texBuffer[i];
                    _colors[i] = colorBuffer[i];

                    if (v.x < minX) minX = v.x;
                    else if (v.x > maxX) maxX = v.x;

                    if (v.y < minY) minY = v.y;
                    else if (v.y > maxY) maxY = v.y;
                }

                var bounds = new Bounds();
                bounds.SetMinMax(new Vector3(minX, minY, 0), new Vector3(maxX, maxY, 0));
                _currentMesh.bounds = bounds;
            }
            else
            {
                for (int i = 0; i < vertices.size; ++i)
                {
                    _vertices[i] = vertexBuffer[i];
                    _texcoord[i] = texBuffer[i];
                    _colors[i] = colorBuffer[i];
                }
            }

            // Vertices left over from a larger earlier call are collapsed onto vertex 0, so their
            // quads have no area. For example, going from 12 vertices to 8 sets slots 8 to 11 to
            // vertex 0.
            var emptyPosition = _vertices[0];
            for (int i = vertices.size; i < _activeVertexCount; ++i)
                _vertices[i] = emptyPosition;

            _activeVertexCount = vertices.size;

            // Triangles stay as set in the constructor; only positions, UVs and colors are
            // replaced.
            _currentMesh.vertices = _vertices;
            _currentMesh.uv = _texcoord;
            _currentMesh.colors32 = _colors;
        }

        public void Destroy()
        {
            for (var i = 0; i < _meshBuffer.Length; ++i)
                Object.DestroyImmediate(_meshBuffer[i]);
        }
    }

    UIMeshPool()
    {
        // Builds 80 entries in buckets of 16, 32, 64, 128 and 256 vertices, in ascending order.
        AddMeshesToPool(32, 16);
        AddMeshesToPool(16, 32);
        AddMeshesToPool(16, 64);
        AddMeshesToPool(8, 128);
        AddMeshesToPool(8, 256);
    }

    public int minBufferSize
    {
        get { return _minBufferSize; }
    }

    /// <summary>
    /// Buckets are scanned in ascending capacity, so a request for 20 vertices is served from the
    /// 32 bucket. If no bucket qualifies, a new unpooled entry with 32 spare vertices is returned.
    /// </summary>
    public Entry Allocate(int vertexCount)
    {
        for (int index = 0; index < _poolTable.size; ++index)
        {
            var entry = _poolTable[index];
            if (entry.vertexCount < vertexCount)
                continue;
            if (entry.count <= 0)
                continue;

            // Takes the entry from the end of the free run and clears that slot.
            var mesh = _pool[entry.startIndex + entry.count - 1];
            _pool[entry.startIndex + entry.count - 1] = null;
            --entry.count;
            return mesh;
        }
        return new Entry(-1, vertexCount + 32);
    }

    /// <summary>
    /// The caller's reference is set to null, so the returned entry cannot be used again through
    /// it.
    /// </summary>
    public void Deallocate(ref Entry entry)
    {
        if (entry.poolIndex >= 0)
        {
            var table = _poolTable[entry.poolIndex];
            // Puts the entry back in the first empty slot after the bucket's free run.
            _pool[table.startIndex + table.count] = entry;
            ++table.count;
        }
        else
        {
            entry.Destroy();
        }

        entry = null;
    }

    public static UIMeshPool instance
    {
        get
        {
            if (_instance == null)
                _instance = new UIMeshPool();

            return _instance;
        }
    }

    void AddMeshesToPool(int meshCount, int vertexCount)
    {
        _minBufferSize = Mathf.Min(_minBufferSize, vertexCount);
        // The bucket is recorded first, so startIndex equals the current pool size and
        // _poolTable.size - 1 is the new bucket's index.
        _poolTable.Add(new TableEntry() { vertexCount = vertexCount, startIndex = _pool.size, count = meshCount });
        for (int i = 0; i < meshCount; ++i)
            _pool.Add(new Entry(_poolTable.size - 1, vertexCount));
    }
}
