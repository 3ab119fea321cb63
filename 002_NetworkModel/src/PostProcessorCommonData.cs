/*
 * Asset holding shared post-processing tuning: motion-blur curves and limit, camera filter time,
 * visibility-marker thresholds and distortion-wave settings for nitro and crash. The Range
 * attributes bound the inspector sliders.
 */
using UnityEngine;

public class PostProcessorCommonData : ScriptableObject
{
	public bool highQualityForPromo;

	[Range(0f, 1f)]
	public float motionBlurUcsLimit = 0.2f;

	public AnimationCurve blurBeginRadiusCurve;

	public AnimationCurve blurExpandRadiusCurve;

	public AnimationCurve blurDistanceCurve;

	public AnimationCurve motionBlurAlphaCurve;

	[Range(0f, 2f)]
	public float cameraFilterTime = 0.5f;

	[Range(0f, 1f)]
	public float visibilityMarkerBeginThreshold;

	[Range(0f, 1f)]
	public float visibilityMarkerAmp = 1f;

	[Range(0f, 1f)]
	public float visibilityMarkerEndThreshold = 1f;

	[Range(0f, 0.5f)]
	public float visibilityCheckerFilterTime = 0.2f;

	/// <summary>
	/// Initialized here so a new asset starts with parameter objects to edit.
	/// </summary>
	public PostProcessor.DistortionWaveEffectParams DistortionWaveOnNitro = new PostProcessor.DistortionWaveEffectParams();

	public PostProcessor.DistortionWaveEffectParams DistortionWaveOnCrash = new PostProcessor.DistortionWaveEffectParams();
}
