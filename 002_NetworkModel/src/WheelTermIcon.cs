/*
 * Draws the player car's wheelTerm value from FakeCarPhysic as a fill on a texture indicator, and
 * plays an effect animation once the value reaches full.
 */
using UnityEngine;

public class WheelTermIcon : MonoBehaviour {
  private CarDragRace playerCar;
  private FakeCarPhysic fakePhysic;

  public UITexture indicator;

  public AnimationClip defaultAnim;
  public AnimationClip fxAnim;
  bool fxShowed;

  Animation _animation;

  public string playerName = "player";

  void Awake() {
    _animation = this.GetComponent<Animation>();
  }

  void Start() {
    playerCar = CarDragRace.holder.Resolve(playerName);
    if (playerCar)
      fakePhysic = playerCar.GetComponent<FakeCarPhysic>();
    _animation.Play(defaultAnim.name);

    Update();
  }

  void Update() {
    if (fakePhysic) {
      if (fakePhysic.wheelTermEnabled) {
        indicator.UpdateVisibility(true);

        var term = Mathf.Clamp01(fakePhysic.wheelTerm);

        if (indicator.drawCall) {
          // Shifts the alpha mask vertically: term 0 gives offset 0.5 and term 1 gives -0.5, and
          // both materials get the same offset.
          indicator.drawCall.baseMaterial.SetTextureOffset("_AlphaTex", new Vector2(0f, 0.5f - term));
          indicator.drawCall.dynamicMaterial.SetTextureOffset("_AlphaTex", new Vector2(0f, 0.5f - term));
        }

        var max = term >= 1f;

        // fxShowed is never cleared here, so the effect plays only once per component.
        if (!fxShowed && max) {
          _animation.Play(fxAnim.name);
          fxShowed = true;
        }
      } else {
        indicator.UpdateVisibility(false);
      }
    }
  }

}
