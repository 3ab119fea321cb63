using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of live instances of one kind by name (e.g. the cars "player", "player1"); the empty
/// name holds the unnamed one.
/// </summary>
public class SingletonesHolder<T> where T : class
{
    readonly Dictionary<string, T> byName = new Dictionary<string, T>();

    public void Register(T item, string name = "")
    {
        byName[name ?? string.Empty] = item;
    }

    /// <summary>Removes every name the item is registered under.</summary>
    public void Unregister(T item)
    {
        var names = new List<string>();
        foreach (var kv in byName)
            if (ReferenceEquals(kv.Value, item))
                names.Add(kv.Key);
        foreach (var n in names)
            byName.Remove(n);
    }

    static bool IsDestroyed(T item)
    {
        var unityObject = item as Object;
        return item == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
    }

    /// <summary>The instance with that name, or null when none is registered (or it was destroyed).</summary>
    public T Resolve(string name = "")
    {
        T item;
        if (byName.TryGetValue(name ?? string.Empty, out item) && !IsDestroyed(item))
            return item;
        return null;
    }
}
