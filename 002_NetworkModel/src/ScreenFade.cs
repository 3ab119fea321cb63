/*
 * Animates the post-processor's fade-to-black factor. The target and duration are static, so
 * FadeIn or FadeOut on any instance disables all the others. Only the caller is left enabled to
 * ease toward the shared target.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenFade : MonoBehaviour
{
	private static float _desiredValue = 0f;

	private static float _timeToFade = 0f;

	private static List<ScreenFade> _allEffects = new List<ScreenFade>();

	[SerializeField]
	private bool fadeOutOnStart;

	[SerializeField]
	private float fadeInTime = 0.5f;

	[SerializeField]
	private float fadeOutTime = 0.5f;

	public float fadeValue
	{
		get
		{
			if (PostProcessor.instance)
			{
				return PostProcessor.instance.FadeBlackFactor;
			}
			return 0f;
		}
		set
		{
			if (PostProcessor.instance)
			{
				PostProcessor.instance.FadeBlackFactor = Mathf.Clamp01(value);
			}
		}
	}

	public static void DeactivateAllEffects()
	{
		DisableAllEffects();
		PostProcessor.instance.FadeBlackFactor = 0f;
	}

	private static void DisableAllEffects()
	{
		foreach (ScreenFade effect in _allEffects)
		{
			effect.enabled = false;
		}
	}

	public void FadeIn()
	{
		DisableAllEffects();
		_desiredValue = 1f;
		_timeToFade = fadeInTime;
		base.enabled = true;
	}

	public void FadeOut()
	{
		DisableAllEffects();
		_desiredValue = 0f;
		_timeToFade = fadeOutTime;
		base.enabled = true;
	}

	private void Awake()
	{
		_allEffects.Add(this);
		// Starting fully black and staying enabled lets Start fade out. Other instances stay
		// disabled until asked.
		if (fadeOutOnStart)
		{
			PostProcessor.instance.FadeBlackFactor = 1f;
		}
		else
		{
			base.enabled = false;
		}
	}

	private void Start()
	{
		if (fadeOutOnStart)
		{
			FadeOut();
		}
	}

	private void OnDestroy()
	{
		_allEffects.Remove(this);
	}

	private void Update()
	{
		float fadeBlackFactor = PostProcessor.instance.FadeBlackFactor;
		// Moves a fraction of the gap each frame. A fade time of 0.5 with 0.02 s frames gives a
		// step of 0.12, so a fade from 0 toward 1 reaches 0.12 on the first frame. Within 0.05 of
		// the target it snaps and disables itself.
		float step = Mathf.Clamp01(3f * Time.deltaTime / _timeToFade);
		float gap = _desiredValue - fadeBlackFactor;
		if (Mathf.Abs(gap) < 0.05f)
		{
			PostProcessor.instance.FadeBlackFactor = _desiredValue;
			base.enabled = false;
		}
		else
		{
			PostProcessor.instance.FadeBlackFactor = fadeBlackFactor + step * gap;
		}
	}
}
