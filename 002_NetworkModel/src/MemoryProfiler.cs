/*
 * Records Unity objects together with the call stack at which each was first pushed, through a
 * lazily created shared instance reached via Instace. Push adds entries, while Dump prunes
 * destroyed objects and regroups the survivors by concrete runtime type into ObjectsByType, which
 * stays stale between Dump calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class MemoryProfiler
{
    /// <summary>
    /// Keyed by the object itself; the StackTrace is captured at the first Push, so repeated pushes
    /// keep the original call site.
    /// </summary>
    private Dictionary<UnityEngine.Object, StackTrace> _objects = new Dictionary<UnityEngine.Object, StackTrace>();

    public void Push(UnityEngine.Object obj)
    {
        if (_objects.ContainsKey(obj))
        {
            return;
        }

        StackTrace stack = new StackTrace();
        _objects.Add(obj, stack);
    }

    private Dictionary<Type, List<UnityEngine.Object>> _objectsByType = new Dictionary<Type, List<UnityEngine.Object>>();

    public Dictionary<UnityEngine.Object, StackTrace> Objects
    {
        get
        {
            return _objects;
        }
    }

    public Dictionary<Type, List<UnityEngine.Object>> ObjectsByType
    {
        get
        {
            return _objectsByType;
        }
    }

    public void Dump()
    {
        Dictionary<UnityEngine.Object, StackTrace> noDestroyedObjects = new Dictionary<UnityEngine.Object, StackTrace>();
        foreach (var kvp in _objects)
        {
            // Unity's overloaded equality makes destroyed objects compare equal to null, so this
            // drops them from the rebuilt map.
            if (kvp.Key != null)
            {
                noDestroyedObjects.Add(kvp.Key, kvp.Value);
            }
        }

        _objects = noDestroyedObjects;
        // Rebuilt from scratch on each Dump; GetType gives the concrete type, so a Texture2D is
        // grouped under Texture2D, not under Texture.
        _objectsByType.Clear();
        foreach (var kvp in _objects)
        {
            List<UnityEngine.Object> objectsOfType = null;

            if (!_objectsByType.TryGetValue(kvp.Key.GetType(), out objectsOfType))
            {
                objectsOfType = new List<UnityEngine.Object>();
                _objectsByType.Add(kvp.Key.GetType(), objectsOfType);
            }

            objectsOfType.Add(kvp.Key);
        }
    }

    private static MemoryProfiler _instance;

    public static MemoryProfiler Instace
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MemoryProfiler();
            }

            return _instance;
        }
    }
}
