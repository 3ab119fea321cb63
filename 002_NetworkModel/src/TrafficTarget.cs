/*
 * Tracks a list of target objects under a registered dependency name. Each target gets a lock
 * icon, which HitTarget swaps for the unlock sprite while playing an effect. Every LateUpdate, the
 * icons are positioned by projecting each target through the main camera onto the NGUI camera.
 * AllTargetsDestroyed plays an animation and sends each configured message to its listener.
 */
using System.Collections.Generic;
using UnityEngine;
using dependency;

public class TrafficTarget : UnityEngine.MonoBehaviour {
  [System.Serializable]
  public class Message {
    public UnityEngine.GameObject listener;
    public string message;
  }

  public string targetName;
  public List<GameObject> targets = new List<GameObject> ();

  [HideInInspector]
  public List<GameObject> hitedTargets = new List<GameObject> ();
  public List<Message> onAllTargetsDestroyed = new List<Message> ();

  public Animation allTargetsDestroyedAnim;

  int uiLayer;

  Dictionary<GameObject, UISprite> icons = new Dictionary<GameObject, UISprite> ();

  public UISprite lockIcon;
  public UISprite unlockIcon;
  public FxSet unlockFx;

  /// <summary>
  /// Compares counts rather than sets, so an empty targets list counts as destroyed.
  /// </summary>
  public bool allTargetsDestroyed { get { return hitedTargets.Count >= targets.Count; } }

  bool _iconsVisible;
  public bool iconsVisible {
    get { return _iconsVisible; }
    set {
      _iconsVisible = value;
      foreach(var v in icons.Values)
        v.enabled = _iconsVisible;
    }
  }

  void Awake() {
    uiLayer = LayerMask.NameToLayer("NGUI");
    this.RegisterDependency(targetName);

    if(unlockFx) {
      // The effect is cloned once and then reused, reparented onto each newly hit target.
      unlockFx = Instantiate(unlockFx.gameObject).GetComponent<FxSet>();
    }

    foreach(var v in targets) {
      UpdateTargetState(v, false);
    }
  }

  void UpdateTargetState(GameObject target, bool unlocked) {
    if (!icons.ContainsKey(target)) {
      icons.Add(target, Instantiate(lockIcon));
    }

    if (unlocked && unlockFx) {
      var xform = unlockFx.transform;
      xform.parent = target.transform;
      xform.localPosition = Vector3.zero;
      xform.localRotation = Quaternion.identity;
      unlockFx.Play();
    }

    // Without an unlock sprite, a hit target's icon is hidden. Otherwise the sprite follows the
    // lock state and visibility follows iconsVisible.
    if (unlocked && !unlockIcon) {
      icons[target].enabled = false;
    } else {
      icons[target].spriteName = unlocked ? unlockIcon.spriteName : lockIcon.spriteName;
      icons[target].enabled = _iconsVisible;
    }
  }

  void LateUpdate() {

    var uicam = NGUITools.FindCameraForLayer(uiLayer);
    if (uicam) {
      foreach(var kvp in icons) {
        var target = kvp.Key;
        var iconSprite = kvp.Value;
        if (iconSprite.enabled) {
          // The main camera's screen point is turned into a world point for the UI camera, then
          // local z is zeroed to keep the icon on the UI plane.
          var targetScreen = Camera.main.WorldToScreenPoint(target.transform.position);
          var targetWorld = uicam.ScreenToWorldPoint(targetScreen);
          iconSprite.transform.position = targetWorld;
          var iconPos = iconSprite.transform.localPosition;
          iconPos.z = 0;
          iconSprite.transform.localPosition = iconPos;
        }
      }
    }

  }

  public void AllTargetsDestroyed() {
    if(allTargetsDestroyedAnim) {
      allTargetsDestroyedAnim.Play(allTargetsDestroyedAnim.clip.name);
    }
    foreach(var message in onAllTargetsDestroyed) {
      message.listener.SendMessage(message.message);
    }
  }

  void OnDestroy() {
    this.UnregisterDependency(targetName);
    foreach(var icon in icons.Values) {
      if (icon) {
        Destroy(icon.gameObject);
      }
    }
    icons.Clear();
  }

  /// <summary>
  /// Indexes by hit count, so this is the first unhit target only when targets are hit in list
  /// order.
  /// </summary>
  public UnityEngine.GameObject GetCurrentTarget() {
    if(!allTargetsDestroyed)
      return targets[hitedTargets.Count];
    return null;
  }

  /// <summary>
  /// Non-targets and repeat hits are ignored.
  /// </summary>
  public void HitTarget(GameObject target) {
    if(targets.Contains(target) && !hitedTargets.Contains(target)) {
      UpdateTargetState(target, true);
      hitedTargets.Add(target);
    }
  }
}
