/*
 * ImpostorGroup is a trigger box that owns a set of impostor objects and one context per camera
 * context. When the player car enters (car-trigger mode), or when the camera of one of the
 * PostProcessor contexts enters, it raises OnTriger with the matching context as the sender.
 * Contexts come from CreateContexts, and after deserialization one context is made if the count is
 * not exactly one. Impostor keeps the four world-space corners and texcoords of one quad and
 * appends them to vertex, uv and colour arrays that the caller shares across impostors.
 * SegmentIndex comes from the object's name.
 */
using UnityEngine;
using System.Linq;
using System;


[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
public class ImpostorGroup : MonoBehaviour, ISerializationCallbackReceiver
{
    public event EventHandler OnTriger;

    [SerializeField]
    private bool _isCarTrigger = false;

    [SerializeField]
    [HideInInspector]
    GameObject[] _impostors;

    [SerializeField]
    private ImpostorTarget[] _impostorTargets;

    /// <summary>
    /// Cache of the Impostor component on each entry of _impostors, filled by the Impostors getter.
    /// </summary>
    Impostor[] _impostorComponents;
    /// <summary>
    /// Stays null until SetSceneGameObjectIds is called, and is passed unchanged to
    /// ImpostorManager.
    /// </summary>
    int[] _sceneGameObjectIds;
    /// <summary>
    /// Filled only in Start and only in car-trigger mode; OnTriggerEnter reads entries 0 and 1.
    /// </summary>
    int[] _carLayers;
    /// <summary>
    /// Entry i belongs to camera context i, matched against PostProcessor context i in
    /// OnTriggerEnter.
    /// </summary>
    ImpostorGroupContext[] _contexts;

    public ImpostorTarget[] ImpostorTargets
    {
        get
        {
            return _impostorTargets;
        }

        set
        {
            _impostorTargets = value;
        }
    }

    public Impostor[] Impostors
    {
        get
        {
            if (_impostors != null)
            {
                // In play mode the lookup runs once and is then cached; in edit mode it runs on
                // every call, so changes to _impostors show up. If _impostors is null, whatever
                // the cache already holds is returned, which is null at first.
                if (_impostorComponents == null || !Application.isPlaying)
                {
                    _impostorComponents = new Impostor[_impostors.Length];
                    for (int i = 0; i < _impostors.Length; i++)
                    {
                        _impostorComponents[i] = _impostors[i].GetComponent<Impostor>();
                    }
                }
            }
            return _impostorComponents;
        }
    }

    /// <summary>
    /// Replaces any earlier contexts, and each new one starts with HideImpostors(false). A count of
    /// 0 gives an empty array, and then no trigger can find a context.
    /// </summary>
    public ImpostorGroupContext[] CreateContexts(int count)
    {
        _contexts = new ImpostorGroupContext[count];
        for (int i = 0; i < count; i++)
        {
            _contexts[i] = new ImpostorGroupContext(this, i);
            _contexts[i].HideImpostors(false);
        }
        return _contexts;
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        // Makes sure exactly one context exists after load, so _contexts[0] is there for the
        // car-trigger path.
        if (_contexts == null || _contexts.Length != 1)
        {
            CreateContexts(1);
        }
    }

    public void SetSceneGameObjectsVisibility(int cameraContextIndex, bool visibility)
    {
        // Does nothing when there is no ImpostorManager instance.
        if (ImpostorManager.Instance)
        {
            ImpostorManager.Instance.SetSceneGameObjectsVisibility(cameraContextIndex, _sceneGameObjectIds, visibility);
        }
    }

    public void SetSceneGameObjectIds(int[] gameObjectIds)
    {
        _sceneGameObjectIds = gameObjectIds;
    }

    void Awake()
    {
        // Making the collider a trigger means entering objects fire OnTriggerEnter instead of
        // colliding with it.
        GetComponent<Collider>().isTrigger = true;
    }

    void Start()
    {
        if (_isCarTrigger)
        {
            _carLayers = new int[]
            {
                LayerMask.NameToLayer("Cars"),
                LayerMask.NameToLayer("CarNoTrafficCollision")
            };
        }

        // Sets the box depth to 10 and its centre to 5, so the box covers local z from 0 to 10 in
        // front of the object; x and y keep their inspector values.
        var box = GetComponent<BoxCollider>();
        {
            var size = box.size;
            size.z = 10.0f;
            box.size = size;

            var center = box.center;
            center.z = size.z / 2.0f;
            box.center = center;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        ImpostorGroupContext context = null;

        if (_isCarTrigger)
        {
            // Only an object on one of the two car layers that has a CarDragRace marked as the
            // player car selects context 0.
            if (other.gameObject.layer == _carLayers[0] || other.gameObject.layer == _carLayers[1])
            {
                var car = other.gameObject.GetComponent<CarDragRace>();
                if (car && car.isPlayerCar)
                {
                    context = _contexts[0];
                }
            }
        }
        else
        {
            var camera = other.gameObject.GetComponent<Camera>();
            if (camera && PostProcessor.instance)
            {
                // Selects each PostProcessor context in turn and compares its activeCamera. On
                // return, PostProcessor is left on the matching index, or on the last index when
                // nothing matched.
                for (int i = 0; i < _contexts.Length; i++)
                {
                    PostProcessor.instance.SelectActiveContext(i);
                    if (camera == PostProcessor.instance.activeCamera)
                    {
                        context = _contexts[i];
                        break;
                    }
                }
            }
        }
        if (context != null && OnTriger != null)
        {
            // The matching context is passed as the sender, with null event args.
            OnTriger(context, null);
        }
    }

}

[ExecuteInEditMode]
public class Impostor : MonoBehaviour
{
    public int SegmentIndex { get; private set; }
    /// <summary>
    /// An impostor with no stored positions counts as inactive and adds nothing in PushQuad.
    /// </summary>
    public bool IsInactive { get { return _positionsInWorldSpace == null || _positionsInWorldSpace.Length == 0; } }

    [SerializeField]
    [HideInInspector]
    Vector3[] _positionsInWorldSpace;

    [SerializeField]
    [HideInInspector]
    Vector2[] _texcoords;

    void OnEnable()
    {
        // The name is lowercased, so "Segment_12" gives 12. What is left after removing "segment_"
        // must parse as an integer, or int.Parse throws. Names without the marker give -1.
        string name = gameObject.name.ToLower();
        if (name.Contains("segment_"))
        {
            SegmentIndex = int.Parse(name.Replace("segment_", string.Empty));
        }
        else
        {
            SegmentIndex = -1;
        }
    }

    /// <summary>
    /// Writes four consecutive entries and advances insertIndex by 4; starting at 8 it fills 8 to
    /// 11 and leaves 12. The caller must size the arrays at four slots per active impostor, and the
    /// positions and texcoords need at least four entries.
    /// </summary>
    public void PushQuad(Color32 color, Vector3[] vertices, Vector2[] uvs, Color32[] colors, ref int insertIndex)
    {
        if (IsInactive)
        {
            return;
        }

        vertices[insertIndex] = _positionsInWorldSpace[0];
        uvs[insertIndex] = _texcoords[0];
        colors[insertIndex] = color;
        ++insertIndex;

        vertices[insertIndex] = _positionsInWorldSpace[1];
        uvs[insertIndex] = _texcoords[1];
        colors[insertIndex] = color;
        ++insertIndex;

        vertices[insertIndex] = _positionsInWorldSpace[2];
        uvs[insertIndex] = _texcoords[2];
        colors[insertIndex] = color;
        ++insertIndex;

        vertices[insertIndex] = _positionsInWorldSpace[3];
        uvs[insertIndex] = _texcoords[3];
        colors[insertIndex] = color;
        ++insertIndex;
    }
}
