/*
 * Spawns test particle systems on player input and shows how many exist and how many live
 * particles they hold. One second after start, it subscribes to the player's SHOOT and DRIFT
 * events. It parents spawns to the player car, or to a new root placed distance ahead of the main
 * camera. It then keeps both controls enabled in the race, checking once a second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Utilities/TestParticles")]
public class TestParticlesGenerator:MonoBehaviour
{
	public ParticleSystem[] singleMat;
	public ParticleSystem[] differentMat;
	public Vector3 dimensions;
	public float distance = 20;
	public GUIText text;
	Transform attachPoint;
	List<ParticleSystem> parts = new List<ParticleSystem>();
	int sIndx;
	int dIndx;

	void Start()
	{
		StartCoroutine(Initer());
	}

	System.Collections.IEnumerator Initer()
	{
		yield return new WaitForSeconds(1);
		EventsProxy proxy = EventsProxy.holder.Resolve("player");
		proxy.Add(EventIds.SHOOT, OnPressSingle);
		proxy.Add(EventIds.DRIFT, OnPressDiff);

		Race race = Race.Instance;
		CarDragRace car = CarDragRace.holder.Resolve("player");
		if(car){
			attachPoint = car.transform;
		}else
		{
			attachPoint = new GameObject("__EffectsRoot").transform;
			attachPoint.position = Camera.main.transform.position + Camera.main.transform.forward * distance;
		}

		// Loops for as long as the race captured at start is non-null, re-adding either control if
		// it has been removed.
		while(race!=null)
		{
			if(!race.enabledControls.Contains(Race.Controls.SHOOT)) race.enabledControls.Add(Race.Controls.SHOOT);
			if(!race.enabledControls.Contains(Race.Controls.DRIFT)) race.enabledControls.Add(Race.Controls.DRIFT);
			yield return new WaitForSeconds(1);
		}
	}

	void OnPressSingle(EventIds id, bool isDown, float pressure)
	{
		if(isDown)
		{
			parts.Add(Generate(false));
		}
	}

	void OnPressDiff(EventIds id, bool isDown, float pressure)
	{
		if(isDown)
		{
			parts.Add(Generate(true));
		}
	}

	public ParticleSystem Generate(bool duplicateMaterial)
	{
		Vector3 pos = new Vector3(Random.Range(-dimensions.x, dimensions.x),Random.Range(-dimensions.y, dimensions.y),Random.Range(-dimensions.z, dimensions.z));
		Vector3 dir = new Vector3(Random.Range(-dimensions.x, dimensions.x),Random.Range(-dimensions.y, dimensions.y),Random.Range(-dimensions.z, dimensions.z)).normalized;
		// The indexes advance on each spawn and wrap by modulo: with 3 prefabs, sIndx values 0, 1,
		// 2, 3 pick prefabs 0, 1, 2, 0.
		GameObject ins = Instantiate((!duplicateMaterial?singleMat[sIndx++%singleMat.Length]:differentMat[dIndx++%differentMat.Length]).gameObject, pos, Quaternion.LookRotation(dir)) as GameObject;
		ParticleSystem part = ins.GetComponent<ParticleSystem>();
		part.transform.parent = attachPoint;
		// Setting pos again after parenting makes the random offset relative to attachPoint
		// instead of the world origin.
		part.transform.localPosition = pos;
		part.Play();
		return part;
	}

	void Update()
	{
		if(text!=null)
		{
			int count = 0;
			foreach(ParticleSystem part in parts)
			{
				count += part.particleCount;
			}
			// Shown as systems:particles, for example 4:250.
			text.text = parts.Count.ToString() + ":" + count;
		}
	}
}
