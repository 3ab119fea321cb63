/*
 * Switches GameObjects on at scheduled times after the component starts. Start orders the entries
 * by time, then a coroutine waits out each gap between consecutive times and activates each target
 * in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeTrigger : MonoBehaviour {
    [System.Serializable]
    public class Info {
        [SerializeField]
        public float time;
        [SerializeField]
        public GameObject target;
    }
    public List<Info> triggers;

    // Use this for initialization
    void Start() {
        triggers.Sort(delegate (Info a, Info b) {
            // The time difference is scaled by 100 and truncated, so entries less than 0.01 s
            // apart compare equal; for example, 1.004 and 1.0 give 0.
            return (int)(100 * (a.time - b.time));
        });
        StartCoroutine(ActivateObjects());
    }

    IEnumerator ActivateObjects() {
        float time = 0;
        foreach (var obj in triggers) {
            // Entries whose time is not past the elapsed time fire in the same frame without
            // waiting.
            if (obj.time > time) {
                float delta = obj.time - time;                
                yield return new WaitForSeconds(delta);
                time += delta;
            }
            if (obj.target) {
                obj.target.SetActive(true);
            }
        }
    }
}
