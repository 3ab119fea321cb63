/*
 * Finds a traffic agent by name when none is assigned and turns on its horn at start.
 */
using UnityEngine;
using dependency;

public class TrafficManipulator : MonoBehaviour 
{
    public string agentName;
	public TrafficAgent agent;
	public bool enableHorn;
	
	void Start () 
	{
		if (!agent)
		{
            this.ResolveObject(out agent, agentName, false);
		}
		if (agent)
		{
			agent.EnableHorn();
		}
	}

}
