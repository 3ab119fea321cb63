/*
 * Each frame, blends the post-process vignette and speed offset for the player car between default
 * and nitro settings. toNitroSettingsParam ramps toward 1 while turbo is active and back toward 0
 * otherwise, each over its own duration. While it is above zero, the values move toward the nitro
 * targets with that parameter as the blend factor. At zero they ease toward the default targets by
 * smoothCoef each frame.
 */
using System;
using UnityEngine;

public class DragCamera : MonoBehaviour
{
  public DragCamera.CameraSettings defaultSettings = new DragCamera.CameraSettings();
  public DragCamera.CameraSettings nitroSettings = new DragCamera.CameraSettings();
  public float smoothCoef = 0.05f;
  [Range(0.01f, 10f)]
  public float toNitroSettingsDuration = 2f;
  [Range(0.01f, 10f)]
  public float fromNitroSettingsDuration = 0.5f;
  /// <summary>
  /// 0 uses scaled frame time, 1 uses unscaled time, and values between mix the two, so slow motion
  /// can be partly ignored.
  /// </summary>
  public float unscaledTimeCoeff;
  private CarDragRace car;
  private float toNitroSettingsParam;

  private void Start()
  {
    // Resolved once here; Update reads it every frame and expects a player car.
    this.car = CarDragRace.holder.Resolve("player");
  }

  /// <summary>
  /// Speed is ignored here and in VignetteColorBySpeed; only the vignette radii follow the speed
  /// curves.
  /// </summary>
  private float SpeedOffsetForNitroBySpeed(DragCamera.CameraSettings s, float speed)
  {
    return s.speedOffsetForNitro;
  }

  private float VignetteBeginBySpeed(DragCamera.CameraSettings s, float speed)
  {
    return s.vignetteBeginBySpeed.Evaluate(speed);
  }

  private float VignetteExpandBySpeed(DragCamera.CameraSettings s, float speed)
  {
    return s.vignetteExpandBySpeed.Evaluate(speed);
  }

  private Color VignetteColorBySpeed(DragCamera.CameraSettings s, float speed)
  {
    return s.vignetteColor;
  }

  private void Update()
  {
    float deltaTime = Mathf.Lerp(Time.deltaTime, Time.unscaledDeltaTime, this.unscaledTimeCoeff);
    // Example: with toNitroSettingsDuration 2 and 0.02 s frames the parameter rises by 0.01 per
    // frame, reaching 1 after 100 frames; with fromNitroSettingsDuration 0.5 it falls by 0.04 per
    // frame, taking 25 frames.
    this.toNitroSettingsParam += this.car.IsTurboChargeActive ? deltaTime / this.toNitroSettingsDuration : -deltaTime / this.fromNitroSettingsDuration;
    this.toNitroSettingsParam = Mathf.Clamp(this.toNitroSettingsParam, 0.0f, 1f);
    float speedMph = this.car.carX.speedMPH;
    // Even a tiny positive parameter selects the nitro targets; at 1 the lerp lands exactly on
    // them.
    if (Mathf.Epsilon < this.toNitroSettingsParam)
    {
      PostProcessor.instance.VignetteBeginRadius = Mathf.Lerp(PostProcessor.instance.VignetteBeginRadius, this.VignetteBeginBySpeed(this.nitroSettings, speedMph), this.toNitroSettingsParam);
      PostProcessor.instance.VignetteExpandRadius = Mathf.Lerp(PostProcessor.instance.VignetteExpandRadius, this.VignetteExpandBySpeed(this.nitroSettings, speedMph), this.toNitroSettingsParam);
      PostProcessor.instance.VignetteColor = Color.Lerp(PostProcessor.instance.VignetteColor, this.VignetteColorBySpeed(this.nitroSettings, speedMph), this.toNitroSettingsParam);
      PostProcessor.instance.SpeedOffset = Mathf.Lerp(PostProcessor.instance.SpeedOffset, this.SpeedOffsetForNitroBySpeed(this.nitroSettings, speedMph), this.toNitroSettingsParam);
    }
    else
    {
      // The easing is a fixed fraction per frame, so how fast it settles depends on frame rate.
      PostProcessor.instance.VignetteBeginRadius = Mathf.Lerp(PostProcessor.instance.VignetteBeginRadius, this.VignetteBeginBySpeed(this.defaultSettings, speedMph), this.smoothCoef);
      PostProcessor.instance.VignetteExpandRadius = Mathf.Lerp(PostProcessor.instance.VignetteExpandRadius, this.VignetteExpandBySpeed(this.defaultSettings, speedMph), this.smoothCoef);
      PostProcessor.instance.VignetteColor = Color.Lerp(PostProcessor.instance.VignetteColor, this.VignetteColorBySpeed(this.defaultSettings, speedMph), this.smoothCoef);
      PostProcessor.instance.SpeedOffset = Mathf.Lerp(PostProcessor.instance.SpeedOffset, this.SpeedOffsetForNitroBySpeed(this.defaultSettings, speedMph), this.smoothCoef);
    }
  }

  [Serializable]
  public class CameraSettings
  {
    public float speedOffsetForNitro;
    public AnimationCurve vignetteBeginBySpeed = new AnimationCurve();
    public AnimationCurve vignetteExpandBySpeed = new AnimationCurve();
    /// <summary>
    /// Fully transparent black by default.
    /// </summary>
    public Color vignetteColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
  }
}
