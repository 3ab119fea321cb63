/*
 * Pools a fixed number of prefab copies and lends them to placeholders along the track as the
 * player approaches. Each StuffingInstance records its race progress and reports enable and
 * disable to the manager singleton. The manager sorts placeholders per prefab by progress and
 * creates instanciesNum copies at start. In Update it takes copies back from placeholders the
 * player has passed and gives free ones to active placeholders ahead. Setup requests that arrive
 * before the player car is resolved are queued and replayed at the end of Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StuffingInstance : MonoBehaviour
{
    public UnityEngine.Object prefab;
    public bool forced;

    float atProgress;
    bool instanceSet;
    bool placeholderActive;
    GameObject inst;

    public bool PlaceholderActive => placeholderActive;
    public float AtProgress => atProgress;
    public bool InstanceSet => instanceSet;
    public bool NeedInstance => placeholderActive && !instanceSet;

    /// <summary>
    /// Stores the placeholder's progress along the track found nearest to its position; the manager
    /// sorts and compares placeholders by this value.
    /// </summary>
    public void Init(TrackControl track)
    {
        Vector3 dummy;
        Tuple<int, CachedSpline.SplinePosition, float> pos = track.GetTrackWithPos(transform.position, out dummy, -1, true);
        atProgress = track.GetProgress(pos._1, pos._2.globalPosition);
    }

    public void SetupInstance(GameObject inst)
    {
        this.inst = inst;
        if (inst)
        {
            inst.transform.parent = transform;
            inst.transform.localRotation = Quaternion.identity;
            inst.transform.localPosition = Vector3.zero;
            instanceSet = true;
        }
        else
        {
            Debug.LogError("Null inst");
        }
    }

    /// <summary>
    /// Hands back the held copy and marks the placeholder empty, or returns null when it holds
    /// none.
    /// </summary>
    public GameObject Unsetup()
    {
        if (!instanceSet)
            return null;
        instanceSet = false;
        return inst;
    }

    private void OnDisable()
    {
        placeholderActive = false;
        StuffingManager manager = StuffingManager.Instance;
        if (manager)
            manager.Unsetup(this);
    }

    private void OnEnable()
    {
        placeholderActive = true;
        // Unforced placeholders wait for the manager's Update to give them a copy, while forced
        // ones ask for one at once.
        if (!forced)
            return;
        StuffingManager manager = StuffingManager.Instance;
        if (manager)
            manager.Setup(this);
    }
}

public class StuffingManager : MonoBehaviour
{
    static StuffingManager instance;

    [Serializable]
    public class StaffingInfo
    {
        public UnityEngine.Object prefab;
        public int instanciesNum;

        public List<StuffingInstance> instancies = new List<StuffingInstance>();

        internal List<GameObject> freeInsts;
        internal List<StuffingInstance> sorted;
        internal int startIdx;
    }

    public List<StaffingInfo> staffing = new List<StaffingInfo>();
    public float carBackOffset = 50f;

    float initialPos;
    CarDragRace playerCar;
    TrackControl track;
    List<StuffingInstance> toEnable = new List<StuffingInstance>();
    public static StuffingManager Instance => instance;



    private void Awake()
    {
        if (instance == null) instance = this;
        else Debug.LogError("StuffingManager not uniq in " + SceneManager.GetActiveScene().name);
    }

    private void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    IEnumerator Start()
    { 
        // Track and player lookup happen only after this frame ends. Until playerCar is set, Setup
        // queues its requests in toEnable.
        yield return new WaitForEndOfFrame();

        track = TrackControl.Instance;
        playerCar = CarDragRace.holder.Resolve("player");
        foreach (var s in staffing)
        {
            s.instancies.RemoveAll(i => !i);
            foreach (var inst in s.instancies)
                inst.Init(track);

            s.sorted = new List<StuffingInstance>(s.instancies);
            // Sorts ascending by progress. The difference is scaled by 1000 and cut to int, so
            // placeholders less than 0.001 apart compare equal, e.g. 0.1234 and 0.1239 give 0.
            s.sorted.Sort((a, b) => (int)((a.AtProgress - b.AtProgress) * 1000f));

            s.freeInsts = new List<GameObject>();
            for (int i=0; i<s.instanciesNum; i++)
            {
                var gm = Instantiate(s.prefab, Vector3.zero, Quaternion.identity) as GameObject;
                s.freeInsts.Add(gm);
            }
        }

        foreach (var i in toEnable)
        {
            Setup(i);
        }
    }

    public void Unsetup(StuffingInstance inst)
    {
        // A placeholder without a copy may still be queued, so it is removed from toEnable
        // instead.
        if (!inst.InstanceSet)
        {
            toEnable.Remove(inst);
            return;
        }
        for (int i = staffing.Count - 1; i >= 0; i--)
        {
            if (staffing[i].prefab == inst.prefab)
            {
                staffing[i].freeInsts.Add(inst.Unsetup());
            }
        }
    }

    public void Setup(StuffingInstance inst)
    {
        if (!playerCar)
        {
            toEnable.Add(inst);
            return;
        }
        if (inst.InstanceSet)
            return;
        for (int i = staffing.Count - 1; i >= 0; i--)
        {
            if (staffing[i].prefab == inst.prefab)
            {
                if (staffing[i].freeInsts.Count > 0)
                {
                    inst.SetupInstance(staffing[i].freeInsts.Pop());
                }
                else
                {
                    // With the pool empty, the copy is taken from the earliest not-yet-passed
                    // placeholder that holds one. If none holds one, the placeholder stays empty.
                    for (int j = staffing[i].startIdx; j < staffing[i].sorted.Count; j++)
                    {
                        if (staffing[i].sorted[j].InstanceSet)
                        {
                            inst.SetupInstance(staffing[i].sorted[j].Unsetup()); 
                            break;
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        if (!playerCar)
            return;

        // Player progress is moved back by carBackOffset over the race length; progress 0.5 with
        // offset 50 and length 1000 gives 0.45.
        float playerPos = playerCar.obstacle != null ? track.GetProgress(playerCar.obstacle) - carBackOffset / track.GetRaceLength() : initialPos;
        foreach (var s in staffing)
        {
            // Because sorted is ordered by progress, startIdx only grows. Passed placeholders at
            // the front are skipped from then on and their copies return to the pool, while active
            // empty ones ahead get free copies until the pool runs out.
            for (int j = s.startIdx; j < s.sorted.Count; j++)
            {
                if (s.sorted[j].AtProgress < playerPos)
                {
                    s.startIdx++;
                    if (s.sorted[j].InstanceSet)
                        s.freeInsts.Add(s.sorted[j].Unsetup());
                }
                else
                {
                    if (s.freeInsts.Count == 0)
                        break;

                    if(s.sorted[j].NeedInstance)
                        s.sorted[j].SetupInstance(s.freeInsts.Pop());
                }
            }
        }


    }
}
