/*
 * Holds the pillar transforms and ambient component that the agent takes from a loaded pooled
 * visual.
 */
using UnityEngine;
public class TrafficAgentSubPart : MonoBehaviour {
    public Transform        pillar1;
    public Transform        pillar2;
    public CarAmbient       agentAmbient;
}
