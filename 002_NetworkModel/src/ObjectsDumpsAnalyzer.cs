/*
 * A debugging tool driven from the inspector. Setting doSnapshot records a string key for every
 * loaded object as a new snapshot. Setting analyzeSnapshot to an index logs a warning, with
 * hideFlags, for each object loaded now whose key is not in that snapshot, which shows objects
 * added since. Both requests reset after one run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ObjectsDumpsAnalyzer : MonoBehaviour
{
    List<HashSet<string>> snapshots = new List<HashSet<string>>();
    public bool doSnapshot = false;
    public bool clear = false;
    public int analyzeSnapshot = -1;

	void Start () 
    {
	
	}
	
	void Update () 
    {	
        if(doSnapshot)
        {
            doSnapshot = false;
            DoSnapshot();
        }

        if (analyzeSnapshot >= 0)
        {
            AnalyzeSnapshot(analyzeSnapshot);
            analyzeSnapshot = -1;
        }
	}

    /// <summary>
    /// One builder is reused by every GetPath call; each call copies its result to a new string
    /// before returning.
    /// </summary>
    StringBuilder container = new StringBuilder(1024);
    string GetPath(Transform t, string textBase = "")
    {
        container.Length = 0;
        container.Append(textBase);

        // Walks from the object up to the root, so the path reads leaf first, for example
        // "->Wheel->Car->Root". For components the type name comes before it.
        while(t != null)
        {
            container.Append("->");
            container.Append(t.name);
            t = t.parent;
        }

        return container.ToString();
    }

    string Key(Object obj)
    {
        if (obj as GameObject != null)
            return GetPath((obj as GameObject).transform);

        if (obj as Component != null)
            return GetPath((obj as Component).transform, (obj as Component).GetType().ToString());

        // Objects that are neither GameObjects nor components are keyed by type and name, so two
        // objects with the same type and name share one key.
        return obj.GetType().ToString() + " : " + obj.name;
    }

    void DoSnapshot()
    {
        Object[] objects = Resources.FindObjectsOfTypeAll<Object>();
        HashSet<string> hashes = new HashSet<string>();

        foreach(var obj in objects)
        {
            hashes.Add(Key(obj));
        }

        snapshots.Add(hashes);
    }

    void AnalyzeSnapshot(int id)
    {
        // Update only passes values of 0 or more, so only indexes past the end need this check.
        if(id >= snapshots.Count)
        {
            Debug.Log("No such snapshot");
            return;
        }

        Object[] objects = Resources.FindObjectsOfTypeAll<Object>();
        HashSet<string> hashes = snapshots[id];

        foreach(var obj in objects)
        {
            string key = Key(obj);
            if(!hashes.Contains(key))
            {
                Debug.LogWarning(string.Format("DumpDiff {0} : {1}", key, obj.hideFlags), obj);
            }
        }
    }
}
