using UnityEngine;

/// <summary>
/// A car's ambient-occlusion shadow quad, laid on the road under the car. It sits at the road point
/// below its parent and fades out as the car rises off the road (jumps); CarAOManager draws all such
/// quads in one mesh.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class ProjectOnRoad : MonoBehaviour
{
    /// <summary>Height above the road at which the shadow has faded out completely.</summary>
    public float fadeHeight = 2f;
    /// <summary>Lift above the road surface against z-fighting.</summary>
    public float surfaceOffset = 0.02f;
    public LayerMask roadLayers = -1;

    private Transform _transform;
    private MeshFilter _meshFilter;
    private float _alpha = 1f;
    private float _baseHeight;

    public Transform Transform
    {
        get { return _transform ? _transform : (_transform = transform); }
    }

    public Mesh Mesh
    {
        get
        {
            if (_meshFilter == null)
                _meshFilter = GetComponent<MeshFilter>();
            return _meshFilter.sharedMesh;
        }
    }

    /// <summary>1 with the car on the road, 0 once it is fadeHeight or more above it.</summary>
    public float Alpha
    {
        get { return _alpha; }
    }

    private void Awake()
    {
        Transform parent = Transform.parent;
        _baseHeight = parent ? parent.position.y - Transform.position.y : 0f;
    }

    private void OnEnable()
    {
        CarAOManager.AddAO(this);
    }

    private void OnDisable()
    {
        CarAOManager.RemoveAO(this);
    }

    private void LateUpdate()
    {
        Transform parent = Transform.parent;
        if (parent == null)
            return;
        RaycastHit hit;
        if (Physics.Raycast(new Ray(parent.position + Vector3.up * 0.5f, Vector3.down), out hit, fadeHeight + _baseHeight + 0.5f, roadLayers))
        {
            float height = Mathf.Max(0f, parent.position.y - hit.point.y - _baseHeight);
            _alpha = fadeHeight > 0f ? 1f - Mathf.Clamp01(height / fadeHeight) : 1f;
            Vector3 p = Transform.position;
            p.y = hit.point.y + surfaceOffset;
            Transform.position = p;
        }
        else
        {
            _alpha = 0f;
        }
    }
}
