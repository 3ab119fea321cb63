/*
 * Shows and hides one HUD hint object for each tip type and player, and lets other scripts find it
 * by a string key. Awake registers the component under the tip type name, with the player id
 * appended when it is not zero. GetTip resolves that same key, so the two must build it the same
 * way. Show and Hide switch on tipStyle to toggle the object, play an animation, set
 * WidgetVisibility or drive an Animator bool, and Update hides the tip again after tipTime
 * seconds.
 */
using UnityEngine;
using dependency;

public class HudTip : MonoBehaviour {
  public enum TipType {
    PressDrift,
    GoLeft,
    GoRight,
    Brake,
    PressGear,
    PressStart,
    Nitro,
    GreenZone,
    OverRev,
    Launch,
    Ready,
    ShiftUp,
    PressGearHand,
    PressStartHand,
    NitroHand,
    PseudoGas,
    Last
  };

  public TipType tipType;

  public enum TipStyle {
    activate,
    animation,
    visibilty,
    animatorFx
  };
  public TipStyle tipStyle;

  public GameObject tipObject;
  private Animation tipObject_animation = null;
  public AnimationClip anim;
  public float tipTime = 2f;
  public int playerId = 0;
  const int animLayer = 99;

  private float elapsed;

  private bool _isVisible = false;
  /// <summary>
  /// Calls Show or Hide only when the value changes; Show and Hide set the backing field
  /// themselves, so calling them directly keeps this property in step.
  /// </summary>
  public bool isVisible {
    get { return _isVisible; }
    set {
      if (value != _isVisible) {
        _isVisible = value;
        if (value)
          Show();
        else
          Hide();
      }
    }
  }

  void Awake() {
    // Key example: Nitro for player 0 gives "Nitro", and for player 2 gives "Nitro2".
    this.RegisterDependency(playerId == 0 ? tipType.ToString() : tipType.ToString() + playerId.ToString());
    // Show and Hide read WidgetVisibility for this style, so one is added here if the object lacks
    // it.
    if (tipStyle == TipStyle.visibilty
        && tipObject.GetComponent<WidgetVisibility>() == null) {
      tipObject.AddComponent<WidgetVisibility>();
    }
  }

  void OnEnable() {
    tipObject_animation = tipObject ? tipObject.GetComponent<Animation>() : null;
  }

  public void Show() {
    _isVisible = true;
    switch (tipStyle) {
      case TipStyle.activate:
        tipObject.SetActive(true);
        break;
      case TipStyle.animation:
        tipObject_animation[anim.name].layer = animLayer;
        tipObject_animation.Play(anim.name);
        break;
      case TipStyle.visibilty:
        tipObject.GetComponent<WidgetVisibility>().visible = true;
        break;
      case TipStyle.animatorFx:
        tipObject.GetComponent<Animator>().SetBool("fx", true);
        break;
    }
    elapsed = 0f;
  }

  void Update() {
    elapsed += Time.deltaTime;
    // A tipTime of zero or less turns off the auto-hide; elapsed counts scaled time, so slow
    // motion stretches the wait.
    if (tipTime > 0f && elapsed >= tipTime)
      Hide();

    if (isVisible && tipObject_animation != null && tipObject_animation.clip != null) {
      var anim = tipObject_animation[tipObject_animation.clip.name];
      // Plays the clip at real-time pace under slow motion: timeScale 0.5 gives speed 2, and a
      // paused game gives speed 0.
      anim.speed = Time.timeScale > 0f ? 1f / Time.timeScale : 0f;
    }
  }

  public void Hide() {
    _isVisible = false;

    switch (tipStyle) {
      case TipStyle.activate:
        tipObject.SetActive(false);
        break;
      case TipStyle.animation:
        var anim = tipObject_animation[this.anim.name];
        anim.layer = animLayer;
        // Jumping to the end, sampling and then stopping leaves the object posed at the clip's
        // last frame.
        anim.normalizedTime = 1f;
        tipObject_animation.Play(this.anim.name);
        tipObject_animation.Sample();
        tipObject_animation.Stop(this.anim.name);
        break;
      case TipStyle.visibilty:
        tipObject.GetComponent<WidgetVisibility>().visible = false;
        break;
      case TipStyle.animatorFx:
        tipObject.GetComponent<Animator>().SetBool("fx", false);
        break;
    }
  }

  void OnDestroy() {
    this.UnregisterDependency(playerId == 0 ? tipType.ToString() : tipType.ToString() + playerId.ToString());
  }

  public static HudTip GetTip(TipType type, int playerId) {
    HudTip result;
    DependencyInjectionExt.ResolveObject<HudTip>(new UnityEngine.Object(), out result, playerId == 0 ? type.ToString() : type.ToString() + playerId.ToString());
    return result;
  }

  public static void ShowTip(TipType type, int playerId) {
    var tip = GetTip(type, playerId);
    if (tip)
      tip.isVisible = true;
  }

}
