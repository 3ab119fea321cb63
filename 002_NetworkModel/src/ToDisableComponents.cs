/*
 * Registers itself with the nearest ComponentsDisabler up its parent chain, in Awake or in Start
 * depending on onStart. DisableComponents turns off toggles, UI colliders with their animators,
 * and other colliders in every container whose groupId matches the event id. Given a rollback id,
 * it records which of them were enabled, so Rollback can turn exactly those back on and then drop
 * the record.
 */
using UnityEngine;
using System.Collections.Generic;


public class ToDisableComponents : MonoBehaviour 
{
    [System.Serializable]
    public class Container
    {
        public int groupId = 0;
        public List<UIToggle> toggles = new List<UIToggle>();
        public List<BoxCollider> uiColliders = new List<BoxCollider>();
        public List<Collider> colliders = new List<Collider>();
    }

    public List<Container> containers;
    public bool onStart = true;

    void Awake()
    {
        if (!onStart)
            Register();
    }

    /// <summary>
    /// Walks from this transform up to the root and stops at the first ComponentsDisabler. If none
    /// is found, nothing registers.
    /// </summary>
    void Register()
    {
        for (var t = transform; t; t = t.parent)
        {
            var cd = t.GetComponent<ComponentsDisabler>();
            if (cd)
            {
                cd.Add(this);
                break;
            }
        }
    }

    void Start()
    {
        if (onStart)
            Register();
    }

    void Update()
    {
    }

    Dictionary<int, Container> rollbacks = new Dictionary<int, Container>();

    public void DisableComponents(int eventId, int rollBackId = -1)
    {
        var wantsUndoing = rollBackId >= 0;
        // A negative rollBackId keeps no undo record.
        var undoTables = wantsUndoing ? new Container() : null;
            
        // Dictionary.Add throws if this rollback id is already stored and has not yet been rolled
        // back.
        if (wantsUndoing)
            rollbacks.Add(rollBackId, undoTables);           
            
        foreach (var c in containers)
        {
            if (c.groupId != eventId)
                continue;
            foreach (var toggle in c.toggles)
            {
                // Only components enabled at this moment are recorded, so Rollback won't turn on
                // ones that were already off.
                if (wantsUndoing && toggle.enabled)
                    undoTables.toggles.Add(toggle);
                toggle.enabled = false;
            }
            foreach (var collider in c.uiColliders)
            {
                if (wantsUndoing && collider.enabled)
                    undoTables.uiColliders.Add(collider);
                var anim = collider.GetComponent<Animator>();
                if (anim)
                    anim.enabled = false;
                collider.enabled = false;
            }
            foreach (var collider in c.colliders)
            {
                if (wantsUndoing && collider.enabled)
                    undoTables.colliders.Add(collider);
                collider.enabled = false;
            }
        }
    }

    /// <summary>
    /// Unknown ids are ignored. After restoring, the record is removed so the id can be used again.
    /// </summary>
    public void Rollback(int id)
    {
        Container undo;
        if (!rollbacks.TryGetValue(id, out undo))
            return;
        foreach (var toggle in undo.toggles)
            toggle.enabled = true;
        foreach (var collider in undo.uiColliders)
        {
            var anim = collider.GetComponent<Animator>();
            if (anim)
                anim.enabled = true;      
            collider.enabled = true;
        }
        foreach (var collider in undo.colliders)
            collider.enabled = true;

        rollbacks.Remove(id);
    }
}
