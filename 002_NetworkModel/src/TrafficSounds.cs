/*
 * Plays horn sounds and chooses passing sounds for a traffic car, using one lazily created
 * AudioSource on its GameObject. A new clip never interrupts one already playing, and nothing
 * plays while sound is disabled in Settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class TrafficSounds : MonoBehaviour {
	public List<CarSound.AudioClipExt>	klaxonSounds;
	public List<CarSound.AudioClipExt> soundsPassSame;
	public List<CarSound.AudioClipExt> soundsPassOpposite;
	public float klaxonDist = 2f;
	private AudioSource trafficAudio;
	
	public List<CarSound.AudioClipExt> GetPassSound(Transform opponent) {
		bool isPassingSame = Vector3.Dot(opponent.forward, transform.forward) > 0;
		var l = isPassingSame? soundsPassSame : soundsPassOpposite;
		// An empty list becomes null, so callers need only one null check.
		return (l.Count > 0) ? l : null;
	}
	
	public void CheckKlaxon(Tuple<float,
		Obstacles.ObstacleDirection, IObstacle, bool> safeInfo, float speedCoeff) {
		// Requires speedCoeff above 1/16 (0.0625), a distance in _1 below klaxonDist and an
		// oncoming direction in _2; a speedCoeff of 0.05 never honks.
		if((speedCoeff > 1f/16f) && (safeInfo._1 < klaxonDist)
			&& (safeInfo._2 == Obstacles.ObstacleDirection.Oncoming))
			EnableHorn();
	}

	public void EnableHorn() {
		if(klaxonSounds.Count > 0) {
			StartSound(klaxonSounds[UnityEngine.Random.Range(0, klaxonSounds.Count)]);
		}
	}
	
	/// <summary>
	/// An existing AudioSource is returned as it is, keeping its own distance and rolloff settings.
	/// </summary>
	AudioSource CreateAudioSource() {
		if(gameObject.GetComponent<AudioSource>())
			return gameObject.GetComponent<AudioSource>();
		
		var src = gameObject.AddComponent<AudioSource>();
		src.minDistance = 10;
		src.maxDistance = 200;
		src.rolloffMode = AudioRolloffMode.Linear;
		src.loop = false;
		src.name = gameObject.name;
		src.playOnAwake = false;
		src.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		return src;
	}
	
	void StartSound(CarSound.AudioClipExt clip) {
		if(!Settings.Instance.soundEnabled)
			return;
		
		if(!trafficAudio)
			trafficAudio = CreateAudioSource();
		if(trafficAudio.isPlaying)
			return;
		
		clip.Apply(trafficAudio, 1f, 0, true);
		trafficAudio.Play();
	}
}
