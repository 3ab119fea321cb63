/*
 * Plays a timed distortion wave. Play stores the parameters and restarts the clock, and Update
 * advances the clock each frame and writes curve-driven values to the material. Once the wave
 * ends, the shader vector is zeroed.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

using UnityEngine;


public class DistortionWaveEffect
{
  public DistortionWaveEffect(Material material)
  {
    _material = material;
  }

  public void Play(PostProcessor.DistortionWaveEffectParams effectParams)
  {
    _params = effectParams;
    _invEffectTime = 1 / effectParams.EffectTime;

    _time = 0;
    _isActive = true;
  }

  public void Update(float dt)
  {
    if (_isActive)
    {
      _time += Time.deltaTime;
      // Clamping makes the last active frame apply normalized time exactly 1.
      if (_time > _params.EffectTime)
      {
        _time = _params.EffectTime;
        _isActive = false;
      }

      Apply(_params, _time * _invEffectTime);
    }
    else
      _material.SetVector(Snid.inst.DistortionWaveParams, Vector4.zero);
  }

  public void Apply(PostProcessor.DistortionWaveEffectParams effectParams, float normalizedTime)
  {
    var r = effectParams.Distance.Evaluate(normalizedTime);
    var width = effectParams.Width.Evaluate(normalizedTime);
    var amp = effectParams.Amp.Evaluate(normalizedTime);

    // Packed so d * y + z = 2 * (d - r) / width, which is 0 at d = r and 1 at d = r + width / 2; r
    // 3 and width 2 give y 1 and z -3.
    _material.SetVector(Snid.inst.DistortionWaveParams, new Vector4(amp, 2 / width, -2 * r / width, 0));
  }

  public bool IsActive => _isActive || !Application.isPlaying;

  Material _material;

  bool _isActive;

  float _time;

  float _invEffectTime;

  PostProcessor.DistortionWaveEffectParams _params;
}
