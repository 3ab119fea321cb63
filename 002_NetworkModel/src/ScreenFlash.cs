/*
 * Flashes a colour over the screen through the post-processor's additive layer, scaled by an alpha
 * curve. It advances only when its owner calls ManualUpdate with a time step.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("PostFX/ScreenFlash")]
[ExecuteInEditMode]
public class ScreenFlash : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve _alphaCurve;

	[SerializeField]
	private float _animationLength;

	[SerializeField]
	private Color _color;

	[SerializeField]
	private bool _play;

	[SerializeField]
	private bool _loop;

	[SerializeField]
	private List<AudioClip> _sounds;

	private float _time;

	private bool _isPlaying;

	private void Awake()
	{
		// Clears the serialized toggles so nothing plays until Play is called.
		_play = false;
		_loop = false;
		_isPlaying = false;
		_time = 0f;
	}

	private void PlaySounds()
	{
		if (_sounds != null && _sounds.Count > 0 && Settings.Instance.soundEnabled)
		{
			AudioClip audioClip = _sounds[Random.Range(0, _sounds.Count)];
			// Each call adds a new AudioSource playing one random clip.
			AudioSource audioSource = base.gameObject.AddComponent<AudioSource>();
			audioSource.clip = audioClip;
			audioSource.volume = 1f;
			audioSource.pitch = 1f;
			audioSource.Play();
		}
	}

	public void Play()
	{
		_play = true;
		PlaySounds();
	}

	/// <summary>
	/// The first call after Play resets the clock; later calls advance it. Past the length,
	/// playback stops and _play takes _loop, so a looping flash restarts on the next call. The
	/// colour is written only while playing, so the last value stays afterwards.
	/// </summary>
	public void ManualUpdate(float delta)
	{
		if (_play && !_isPlaying)
		{
			_time = 0f;
			_isPlaying = true;
		}
		else if (!_play && _isPlaying)
		{
			_isPlaying = false;
		}
		else if (_isPlaying)
		{
			_time += delta;
			if (_time > _animationLength)
			{
				_isPlaying = false;
				_play = _loop;
			}
		}
		if (_alphaCurve != null && _isPlaying)
		{
			PostProcessor.instance.AdditiveLayerColor = _color * _alphaCurve.Evaluate(_time);
		}
	}
}
