/*
 * At Start, calls StartTraffic on each assigned generator, last entry first, skipping empty or
 * destroyed slots.
 */
using System.Collections.Generic;
using UnityEngine;


class TrafficStarter : MonoBehaviour {
	public List<TrafficGenerator> toStart = new List<TrafficGenerator>();
	void Start() {
		for(int n = toStart.Count-1; n >= 0; -- n)
			if(toStart[n])
				toStart[n].StartTraffic();
	}
}
