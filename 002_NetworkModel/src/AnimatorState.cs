/*
 * Drives the Animator parameters enabled, pressed, locked, toggleOn and selected from UI events
 * and from an optional UIToggle, ToggleSelector and UIButton. The parameter names are hashed once
 * and indexed by ParamName. Each get or set first checks paramStates to see whether the parameter
 * exists with a compatible type. Setters go through AnimatorExecute, so they do nothing while the
 * GameObject is inactive. Update polls the enabled state and writes it only when it changes;
 * OnEnable resets that tracking so the value is sent again.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AnimatorState : MonoBehaviourCached {
  public Animator animator;
  public UIButton button;
  public ToggleSelector selector;
  public UIToggle toggle;
  public bool hasSelectedParam = true;
  [SerializeField]
  private bool toggleState;
  private static string[] Names;
  private static int[] Hashes;

  [SerializeField]
  private ParamInfo[] paramStates;

  static AnimatorState() {
    // The order must match ParamName, because Hashes is indexed by the enum's integer value.
    AnimatorState.Names = new string[] { "enabled", "pressed", "locked", "toggleOn", "selected" };
    AnimatorState.Hashes = new int[AnimatorState.Names.Length];
    for (int i = 0; i < AnimatorState.Names.Length; i++) {
      AnimatorState.Hashes[i] = Animator.StringToHash(AnimatorState.Names[i]);
    }
  }

  public bool locked {
    get { return this.GetBool(ParamName.locked); }
    set { this.SetBool(ParamName.locked, value); }
  }

  private void Start() {
  }

  /// <summary>
  /// Rejects parameters marked absent. A matching type passes. A mismatched type still passes when
  /// the cached type is None (-1), the only negative value, so an unknown type is accepted by every
  /// accessor.
  /// </summary>
  private bool IsCorrectParam(ParamName name, ParamType type) {
    int nameIdx = (int)name;
    if (!this.paramStates[nameIdx].hasParam) return false;
    if (this.paramStates[nameIdx].type != type) return this.paramStates[(int)name].type < 0;
    return true;
  }

  private bool IsBool(ParamName name) {
    return IsCorrectParam(name, ParamType.Bool);
  }

  private bool IsInteger(ParamName name) {
    return IsCorrectParam(name, ParamType.Int);
  }

  private bool IsFloat(ParamName name) {
    return IsCorrectParam(name, ParamType.Float);
  }

  private bool IsTrigger(ParamName name) {
    return IsCorrectParam(name, ParamType.Trigger);
  }

  private bool GetBool(ParamName name) {
    if (!this.IsBool(name)) return false;
    return this.animator.GetBool(AnimatorState.Hashes[(int)name]);
  }

  private void SetBool(ParamName name, bool value) {
    if (!this.IsBool(name)) return;
    this.AnimatorExecute(() => this.animator.SetBool(AnimatorState.Hashes[(int)name], value));
  }

  private int GetInteger(ParamName name) {
    if (!this.IsInteger(name)) return 0;
    return this.animator.GetInteger(AnimatorState.Hashes[(int)name]);
  }

  private void SetInteger(ParamName name, int value) {
    if (!this.IsInteger(name)) return;
    this.AnimatorExecute(() => this.animator.SetInteger(AnimatorState.Hashes[(int)name], value));
  }

  private float GetFloat(ParamName name) {
    if (!this.IsFloat(name)) return 0;
    return this.animator.GetFloat(AnimatorState.Hashes[(int)name]);
  }

  private void SetFloat(ParamName name, float value) {
    if (!this.IsFloat(name)) return;
    this.AnimatorExecute(() => this.animator.SetFloat(AnimatorState.Hashes[(int)name], value));
  }

  private void SetTrigger(ParamName name) {
    if (!this.IsTrigger(name)) return;
    this.AnimatorExecute(() => this.animator.SetTrigger(AnimatorState.Hashes[(int)name]));
  }

  /// <summary>
  /// Setters run only when the object is active both itself and in the hierarchy; getters are not
  /// gated.
  /// </summary>
  private void AnimatorExecute(Action action) {
    if (this.cachedGameObject.activeSelf && this.cachedGameObject.activeInHierarchy && action != null) {
      action();
    }
  }

  /// <summary>
  /// Builds a name chain for logging: Btn under Panel under Root gives "Btn from Panel from Root".
  /// </summary>
  private string LongName() {
    string str = name;
    for (Transform parent = transform.parent; parent != null; parent = parent.parent) {
      str = str + " from " + parent.name;
    }
    return str;
  }

  private void Awake() {
    if (!this.animator) this.animator = base.GetComponent<Animator>();
    if (this.animator) this.animator.logWarnings = false;
    // Without five cached entries, every parameter is assumed present with type None, so
    // IsCorrectParam accepts it for any type.
    if (this.paramStates == null || this.paramStates.Length < 5) {
      Debug.Log("Animator state " + LongName() + " has no cached values for " + animator.name);
      this.paramStates = new ParamInfo[5];
      for (int i = 0; i < 5; i++) {
        this.paramStates[i] = new ParamInfo();
        this.paramStates[i].name = (ParamName)i;
        this.paramStates[i].hasParam = true;
      }
    }

    if (!this.toggle) this.toggle = base.GetComponent<UIToggle>();
    if (this.toggle) {
      var e = new EventDelegate(this.OnToggle);
      this.toggle.onChange.Add(e);
      // Pushes the current toggle and selector values once, so the Animator starts in sync before
      // any change event.
      this.OnToggle();
    }

    if (this.selector) {
      this.selector.AddListener(this.OnChangeSelected);
      this.OnChangeSelected();
    }

    // Runs one Update pass right away, so the enabled parameter is written before the first frame.
    this.Update();
  }

  private void OnEnable() {
    if (this.animator) {
      this.animator.logWarnings = false;
      this.SetBool(ParamName.enabled, true);
      this.OnToggle();
      this.OnChangeSelected();
    }
    // Forces the next Update to write enabled from the button or toggle, which overrides the true
    // set above if the source is disabled.
    enabledState = State.NotSettuped;
  }

  private void OnDisable() {
    if (this.animator) this.SetBool(ParamName.enabled, false);
  }

  private void OnPress(bool pressed) {
    this.SetBool(ParamName.pressed, pressed);
  }

  private void OnToggle() {
    if (toggle && toggle.enabled) this.SetBool(ParamName.toggleOn, this.toggle.value);
  }

  private void OnSelect(bool selected) {
    if (!this.hasSelectedParam) return;
    this.SetBool(ParamName.selected, selected);
  }

  /// <summary>
  /// Writes selected as an integer, while OnSelect writes it as a bool. With a cached type of Bool
  /// or Int only one of the two reaches the Animator; with None both do.
  /// </summary>
  private void OnChangeSelected() {
    if (!this.hasSelectedParam) return;
    if (this.selector) {
      this.SetInteger(ParamName.selected, this.selector.selected);
    }
  }

  private bool isEnabled {
    get {
      if (toggleState) {
        return toggle.enabled;
      }
      return button.isEnabled;
    }
  }
  private enum State {
    NotSettuped,
    True,
    False
  }
  private State enabledState = State.NotSettuped;
  private void Update() {
    if ((toggleState && toggle != null) || (!toggleState && button != null)) {
      // NotSettuped always writes the value. True and False write only on a change: in state True,
      // a button that becomes disabled writes false once.
      switch (enabledState) {
        case State.NotSettuped:
          SetBool(ParamName.enabled, isEnabled);
          
          break;

        case State.True:
          if (!isEnabled) {
            SetBool(ParamName.enabled, false);
          }
          break;

        case State.False:
          if (isEnabled) {
            SetBool(ParamName.enabled, true);
          }
          break;

      }
      enabledState = isEnabled ? State.True : State.False;
    }
  }
  [Serializable]
  public class ParamInfo {
    public ParamName name;
    public bool hasParam;
    public ParamType type = ParamType.None;
  }

  public enum ParamName {
    enabled,
    pressed,
    locked,
    toggleOn,
    selected,
    LastParam
  }

  public enum ParamType {
    None = -1,
    Float = 1,
    Int = 3,
    Bool = 4,
    Trigger = 9,
  }
}
