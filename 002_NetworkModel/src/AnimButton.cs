/*
 * Plays a legacy Animation clip on the same GameObject when UI events arrive: show, press,
 * release, toggle, untoggle and selection each map to a configurable ButtonAnim. Every handler
 * goes through PlayAnim. PlayAnim applies the entry's reverse flag to the clip state, then picks
 * Play, Blend, CrossFade or PlayQueued from the entry's type. OnToggle keeps lastToggle, so a
 * repeated toggle notification with an unchanged value plays nothing.
 */
using System;
using UnityEngine;
public class AnimButton : MonoBehaviour {
  public ButtonAnim onClick;
  public ButtonAnim onPress;
  public ButtonAnim onRelease;
  public ButtonAnim onShow;
  public ButtonAnim onToggle;
  public ButtonAnim onUntoggle;

  /// <summary>
  /// Holds the UIToggle value seen at the last OnToggle. It starts false, so an initial false value
  /// plays nothing.
  /// </summary>
  [NonSerialized]
  [HideInInspector]
  public bool lastToggle;

  private Animation _anim;

  public bool hasSelectedEvent = true;

  /// <summary>
  /// Looks up the Animation component on first use and reuses it after that.
  /// </summary>
  private Animation cachedAnimation {
    get {
      if (_anim == null) _anim = base.GetComponent<Animation>();
      return _anim;
    }
  }

  public void PlayAnim(ButtonAnim data, bool blend = false) {
    // Entries without a clip are ignored, so unset events do nothing.
    if (data.animation == null) return;
    string name = data.animation.name;
    cachedAnimation[name].SetupAnimDirection(data.reverse);
    switch (data.type) {
      case ButtonAnim.AnimType.Blend:
        this.cachedAnimation.Blend(name);
        break;
      case ButtonAnim.AnimType.CrossFade:
        this.cachedAnimation.CrossFade(name);
        break;
      case ButtonAnim.AnimType.Queued:
        this.cachedAnimation.PlayQueued(name);
        break;
      default:
        this.cachedAnimation.Play(name);
        break;
    }
  }

  void OnEnable() {
    if (base.enabled) this.PlayAnim(this.onShow);
  }

  void OnPress(bool pressed) {
    if (!base.enabled) return;
    if (pressed) this.PlayAnim(this.onPress);
    else if (!pressed) this.PlayAnim(this.onRelease);
  }

  public void OnToggle() {
    UIToggle toggle = base.GetComponent<UIToggle>();
    if (toggle == null || toggle.value == lastToggle) return;
    if (toggle.value) this.PlayAnim(this.onToggle);
    else this.PlayAnim(this.onUntoggle);
    lastToggle = toggle.value;
  }

  public void OnSelect(bool selected) {
    if (!hasSelectedEvent) return;
    if (selected) this.PlayAnim(this.onToggle);
    else this.PlayAnim(this.onUntoggle);
  }
  [Serializable]
  public class ButtonAnim {
    public AnimationClip animation;
    public bool reverse;
    public AnimType type;
    public float speed = 1f;

    public ButtonAnim() {
    }
    public ButtonAnim(ButtonAnim another) {
      this.animation = another.animation;
      this.reverse = another.reverse;
      this.speed = another.speed;
      this.type = another.type;
    }
    public enum AnimType {
      Default,
      Blend,
      CrossFade,
      Queued
    }
  }
}
