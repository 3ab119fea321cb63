/*
 * Scales its GameObject by the ratio of the UI camera's aspect to a target aspect. The target is
 * either a preset (16:9 or 4:3) or a custom width over height. It runs both in edit mode and in
 * play, and recomputes only when the camera aspect moves by more than Mathf.Epsilon.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AspectAligner : MonoBehaviour {
  public enum Aspect {
    a16x9,
    a4x3
  }
  public enum ScaleRule {
    Default,
    Maximum,
    Minimum
  }

  public Aspect aspect;

  [SerializeField]
  private bool customAspect;

  [SerializeField]
  private int width;

  [SerializeField]
  private int height;

  [SerializeField]
  private bool captureCurrent;
  [SerializeField]
  private ScaleRule rule = ScaleRule.Default;

  private Dictionary<Aspect, float> aspectValues = new Dictionary<Aspect, float>() {
    {Aspect.a16x9, 1.7777778f}, 
    {Aspect.a4x3, 1.3333334f}
  };

  public Vector3 defaultScale = Vector3.one;

  private void Start() {
    this.UpdateAspect();
  }

  private void Update() {
    this.UpdateAspect();
  }

  private float GetAspect() {
    if (customAspect) return (float)this.width / this.height;
    return this.aspectValues[this.aspect];
  }

  private float lastAspect;
  private Camera _cachedCamera;
  private void UpdateAspect() {
    // In play mode the camera is looked up only while none is cached; in edit mode it is looked up
    // on every call.
    if (!Application.isPlaying || _cachedCamera == null) {
      UICamera cam = GetComponentInParent<UICamera>();
      if (cam) {
        _cachedCamera = cam.cachedCamera;
      }

      if (_cachedCamera == null) {
        _cachedCamera = NGUITools.FindCameraForLayer(gameObject.layer);
      }
    }

    if (_cachedCamera && Mathf.Abs(lastAspect - _cachedCamera.aspect) > Mathf.Epsilon) {
      lastAspect = _cachedCamera.aspect;
      float aspect = GetAspect();
      // A 4:3 camera (1.333) against a 16:9 target (1.778) gives 0.75. Maximum raises that to 1,
      // and Minimum keeps 0.75.
      float rez = _cachedCamera.aspect / aspect;
      switch (rule) {
        case ScaleRule.Maximum:
          rez = Mathf.Max(1f, rez);
          break;
        case ScaleRule.Minimum:
          rez = Mathf.Min(1f, rez);
          break;
        default:
          break;
      }

      gameObject.transform.localScale = defaultScale * rez;
    }
  }
}
