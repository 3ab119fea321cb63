/*
 * Activates the target at the end of its first updated frame, then disables itself; with no
 * target, it only disables itself.
 */
using UnityEngine;
using System.Collections;

public class ActivateOnEndOfFrame: MonoBehaviour
{
	public GameObject toActivate;

	void Update()
	{
		if(toActivate!=null)
		{
			StartCoroutine(Activate());
		}else
		{
			enabled=false;
		}
	}

	IEnumerator Activate()
	{
		yield return new WaitForEndOfFrame();
		toActivate.SetActive(true);
		enabled = false;
	}
}
