/*
 * Keeps a set of ToDisableComponents containers and disables them all for an event, optionally
 * taking a numbered snapshot that Rollback can later restore. lastProcessed stops the same event
 * id from being handled twice in a row unless force is set. Adding a container or rolling back
 * clears that guard.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComponentsDisabler : MonoBehaviour
{
    public List<ToDisableComponents> components = new List<ToDisableComponents>();
    private int lastProcessed                   = int.MinValue;
    /// <summary>
    /// Last snapshot id handed out; ids count up from 0 and -1 means no snapshot.
    /// </summary>
    private int rollbackId                      = -1;
    
    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
	
    public void Add(ToDisableComponents container)
    {
        if(!components.Contains(container))
        {
            // Resets the repeat guard so the next DisableAll also reaches the new container, even
            // with the same event id.
            lastProcessed = int.MinValue;
            components.Add(container);
        }
    }
    
    /// <summary>
    /// Returns -1 when the call is skipped as a repeat or when createDump is false; otherwise it
    /// returns the new snapshot id to pass to Rollback.
    /// </summary>
    public int DisableAll(int eventId, bool force = false, bool createDump = false)
    {
        if(!force && lastProcessed == eventId)
            return -1;
        
        // This local shadows the field; only createDump advances the field, so the first snapshot
        // is 0, then 1.
        int rollbackId = createDump ? ++this.rollbackId : -1;
        lastProcessed = eventId;
        foreach(var container in components)
        {
            container.DisableComponents(eventId, rollbackId);
        }
        
        return rollbackId;
    }
    
    public void Rollback(int rid)
    {
        if(rid == -1)
            return;
        
        foreach(var container in components)
        {
            container.Rollback(rid);
        }
        // Any later event id other than -1 will be processed again after a rollback.
        lastProcessed = -1;
    }
}
