using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Small helpers on Unity objects, NGUI buttons and delegates used all over the game.</summary>
public static class ObjectExtensions
{
    static bool IsMissing(object obj)
    {
        var unityObject = obj as UnityEngine.Object;
        return obj == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
    }

    /// <summary>Activates or deactivates the object if it exists and is not already in that state.</summary>
    public static void SetActiveSafe(this GameObject go, bool active = true)
    {
        if (go != null && go.activeSelf != active)
            go.SetActive(active);
    }

    public static void SetActiveSafe(this Component component, bool active = true)
    {
        if (component != null)
            component.gameObject.SetActiveSafe(active);
    }

    /// <summary>Reports a reference the inspector left unassigned.</summary>
    public static void MustBeNotNull(this object obj, string message = "")
    {
        if (IsMissing(obj))
            Debug.LogError(string.IsNullOrEmpty(message) ? "Required reference is null" : message);
    }

    public static void SafetyInvoke(this Action action)
    {
        if (action != null)
            action();
    }

    public static void SafetyInvoke<T>(this Action<T> action, T arg)
    {
        if (action != null)
            action(arg);
    }

    /// <summary>Destroys the component of that type on the object, if it has one.</summary>
    public static void RemoveComponent<T>(this GameObject go) where T : Component
    {
        if (go == null)
            return;
        var c = go.GetComponent<T>();
        if (c != null)
            UnityEngine.Object.Destroy(c);
    }

    public static void RemoveComponent<T>(this Component component) where T : Component
    {
        if (component != null)
            component.gameObject.RemoveComponent<T>();
    }

    public static void AddOnClick(this UIButton button, EventDelegate del)
    {
        EventDelegate.Add(button.onClick, del);
    }

    public static void AddOnClick(this UIButton button, EventDelegate.Callback callback)
    {
        EventDelegate.Add(button.onClick, callback);
    }

    public static void RemoveOnClick(this UIButton button, EventDelegate del)
    {
        EventDelegate.Remove(button.onClick, del);
    }

    public static void RemoveOnClick(this UIButton button, EventDelegate.Callback callback)
    {
        EventDelegate.Remove(button.onClick, callback);
    }

    /// <summary>Adds the delegate to the button's click list (NGUI reports a press-and-release as a click).</summary>
    public static void AddOnPressed(this UIButton button, EventDelegate del)
    {
        EventDelegate.Add(button.onClick, del);
    }

    /// <summary>Starts the routine on the behaviour, stopping the one started before through the same handle.</summary>
    public static void StartCoroutine(this MonoBehaviour owner, IEnumerator routine, ref IEnumerator handle)
    {
        if (handle != null)
            owner.StopCoroutine(handle);
        handle = routine;
        owner.StartCoroutine(routine);
    }

    /// <summary>Swaps two values (e.g. the current and next track).</summary>
    public static void Swap<T>(this object owner, ref T a, ref T b)
    {
        T t = a;
        a = b;
        b = t;
    }

    public static void Swap<T>(this List<T> list, int i, int j)
    {
        T t = list[i];
        list[i] = list[j];
        list[j] = t;
    }

    /// <summary>A copy of the array with the new length: elements kept from the start, new ones default.</summary>
    public static T[] Resize<T>(this T[] array, int size)
    {
        var result = new T[size];
        if (array != null)
            Array.Copy(array, result, Math.Min(array.Length, size));
        return result;
    }

    /// <summary>Removes and returns the last element.</summary>
    public static T Pop<T>(this List<T> list)
    {
        T last = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return last;
    }

    #region vectors
    /// <summary>Squared distance.</summary>
    public static float Distance2(this Vector3 a, Vector3 b)
    {
        float x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
        return x * x + y * y + z * z;
    }

    /// <summary>Squared distance in the ground (XZ) plane.</summary>
    public static float Distance2XZ(this Vector3 a, Vector3 b)
    {
        float x = a.x - b.x, z = a.z - b.z;
        return x * x + z * z;
    }

    /// <summary>Signed area of the XZ projections of two vectors: as seen from above.</summary>
    public static float PseudoScalarXZ(this Vector3 a, Vector3 b)
    {
        return a.x * b.z - a.z * b.x;
    }

    /// <summary>PseudoScalarXZ over the product of the XZ lengths: the sine of the turn from a to b.</summary>
    public static float PseudoScalarXZNorm(this Vector3 a, Vector3 b)
    {
        float len = Mathf.Sqrt(a.x * a.x + a.z * a.z) * Mathf.Sqrt(b.x * b.x + b.z * b.z);
        return len > 0f ? a.PseudoScalarXZ(b) / len : 0f;
    }
    #endregion

    #region animation
    /// <summary>Length of the curve from time 0: the time of its last key, 0 when it has none.</summary>
    public static float Duration(this AnimationCurve curve)
    {
        var keys = curve.keys;
        return keys.Length > 0 ? keys[keys.Length - 1].time : 0f;
    }

    /// <summary>An independent copy of the curve (null stays null).</summary>
    public static AnimationCurve Duplicate(this AnimationCurve curve)
    {
        return curve != null ? new AnimationCurve(curve.keys) : null;
    }

    /// <summary>Makes the state play forwards from its start, or backwards from its end.</summary>
    public static void SetupAnimDirection(this AnimationState state, bool reverse)
    {
        if (state == null)
            return;
        float speed = Mathf.Abs(state.speed);
        state.speed = reverse ? -speed : speed;
        state.time = reverse ? state.length : 0f;
    }

    /// <summary>Plays the clip on the component from its start (from its end backwards when reverse), adding it first if missing.</summary>
    public static void PlayExt(this Animation animation, AnimationClip clip, bool reverse = false)
    {
        if (animation == null || clip == null)
            return;
        if (animation[clip.name] == null)
        {
            // Assigning the default clip registers a state for it; the previous default is put back.
            var previous = animation.clip;
            animation.clip = clip;
            animation.clip = previous;
        }
        animation.Stop(clip.name);
        animation[clip.name].SetupAnimDirection(reverse);
        animation.Play(clip.name);
    }
    #endregion

    #region physics reactions
    /// <summary>Calls enter/exit when a collider enters/leaves a trigger through the component's object.</summary>
    public static void SetupTriggerReaction(this Component component, Action<Collider> enter, Action<Collider> exit = null)
    {
        var r = component.gameObject.GetOrCreate<PhysicsReaction>();
        r.triggerEnter += enter;
        r.triggerExit += exit;
    }

    public static void UnsetupTriggerReaction(this Component component, Action<Collider> enter, Action<Collider> exit = null)
    {
        var r = component != null ? component.GetComponent<PhysicsReaction>() : null;
        if (r == null)
            return;
        r.triggerEnter -= enter;
        r.triggerExit -= exit;
    }

    /// <summary>Calls start when the object begins touching another collider and stay while it keeps touching.</summary>
    public static void SetupCollisionReaction(this Component component, Action<Collision> start, Action<Collision> stay = null)
    {
        var r = component.gameObject.GetOrCreate<PhysicsReaction>();
        r.collisionEnter += start;
        r.collisionStay += stay;
    }

    public static void UnsetupCollisionReaction(this Component component, Action<Collision> start, Action<Collision> stay = null)
    {
        var r = component != null ? component.GetComponent<PhysicsReaction>() : null;
        if (r == null)
            return;
        r.collisionEnter -= start;
        r.collisionStay -= stay;
    }
    #endregion

    #region hierarchy
    /// <summary>The top object of the hierarchy the object is in.</summary>
    public static GameObject GetRoot(this GameObject go)
    {
        return go.transform.root.gameObject;
    }

    /// <summary>The object's component of the type, added if it has none.</summary>
    public static T GetOrCreate<T>(this GameObject go) where T : Component
    {
        var c = go.GetComponent<T>();
        return c != null ? c : go.AddComponent<T>();
    }

    public static T GetOrCreate<T>(this Component component) where T : Component
    {
        return component.gameObject.GetOrCreate<T>();
    }

    /// <summary>The first component of the type on the object or up its parents.</summary>
    public static T GetComponentOnParent<T>(this GameObject go) where T : Component
    {
        return GetComponentInParent<T>(go);
    }

    /// <summary>The component on the object or its nearest parent that has one, inactive ones included.</summary>
    public static T GetComponentInParent<T>(GameObject go) where T : Component
    {
        for (var t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            var c = t.GetComponent<T>();
            if (c != null)
                return c;
        }
        return null;
    }

    /// <summary>First child with the name, searched depth-first through the whole hierarchy, or only the direct children when recursive is false.</summary>
    public static Transform GetFirstChildByName(this Transform parent, string name, bool recursive = true)
    {
        return FindChild(parent, t => t.name == name, recursive);
    }

    public static GameObject GetFirstChildByName(this GameObject parent, string name, bool recursive = true)
    {
        var t = parent.transform.GetFirstChildByName(name, recursive);
        return t != null ? t.gameObject : null;
    }

    /// <summary>First descendant whose name contains the text.</summary>
    public static GameObject GetFirstChildByNamePart(this GameObject parent, string namePart)
    {
        var t = FindChild(parent.transform, c => c.name.Contains(namePart), true);
        return t != null ? t.gameObject : null;
    }

    static Transform FindChild(Transform parent, Func<Transform, bool> match, bool recursive)
    {
        foreach (Transform child in parent)
            if (match(child))
                return child;
        if (recursive)
            foreach (Transform child in parent)
            {
                var found = FindChild(child, match, true);
                if (found != null)
                    return found;
            }
        return null;
    }

    /// <summary>Every descendant of the transform.</summary>
    public static List<Transform> GetAllChildren(this Transform parent)
    {
        var list = new List<Transform>();
        foreach (Transform child in parent)
        {
            list.Add(child);
            list.AddRange(child.GetAllChildren());
        }
        return list;
    }

    public static List<GameObject> GetAllChildren(this GameObject parent)
    {
        return parent.transform.GetAllChildren().ConvertAll(t => t.gameObject);
    }

    /// <summary>Every component of the type on the object and all its children, inactive ones included.</summary>
    public static List<T> GetAllChildrenByType<T>(this GameObject go) where T : Component
    {
        return new List<T>(go.GetComponentsInChildren<T>(true));
    }

    /// <summary>Destroys the object with all its children, at once when immediate.</summary>
    public static void DeepDestroy(this GameObject go, bool immediate)
    {
        if (go == null)
            return;
        var children = new List<GameObject>();
        foreach (Transform child in go.transform)
            children.Add(child.gameObject);
        foreach (var child in children)
            child.DeepDestroy(immediate);
        if (immediate)
            UnityEngine.Object.DestroyImmediate(go);
        else
            UnityEngine.Object.Destroy(go);
    }

    public static void DeepDestroy(this Component component, bool immediate)
    {
        if (component != null)
            component.gameObject.DeepDestroy(immediate);
    }
    #endregion
}
