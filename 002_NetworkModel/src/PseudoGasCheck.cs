/*
 * Turns a held gas or pseudo-gas button into slow motion. While the button is held, a timer runs;
 * once it reaches pseudoGasTimeout, each frame sets the slow-motion factor from the slowdown curve
 * and shows the hint. Releasing the button resets slow motion and hides the hint. The input
 * handlers and the hint are set up only once, on the first activation.
 */
using UnityEngine;

public class PseudoGasCheck : CarController {
    public float pseudoGasTimeout = 1f;
    public AnimationCurve slowdown = new AnimationCurve();
    
    private HudTip pseudoGasTip;

    private bool inited;

    private bool pseudoPressed;
    private float pseudoTimer;

    public override void SetActive(bool state) {
        base.SetActive(state);
        if(state) {
            InitCtrl();
        }
    }
    
    private void InitCtrl() {
        if(inited) return;

        inited = true;

        StagesManager.CurrentStages()[0].controls.Add(Race.Controls.PSEUDO_GAS);

        proxy.Add(EventIds.PSEUDO_GAS, OnPseudoGaz);
        // Both event ids go to the same handler, so either button drives the same held state.
        proxy.Add(EventIds.GAS, OnPseudoGaz);
        
        pseudoGasTip = HudTip.GetTip(HudTip.TipType.PseudoGas, car.playerCarId);
    }
    
    private void OnPseudoGaz(EventIds id, bool isDown, float pressure) {
        pseudoPressed = isDown;
    }

    private void Update() {
        if(pseudoPressed) {
            pseudoTimer += Time.deltaTime;

            // The curve is evaluated at the time held beyond the timeout: with a timeout of 1 and
            // 1.5 s held, the factor is slowdown.Evaluate(0.5).
            if(pseudoGasTimeout <= pseudoTimer) {
                SloMoManager.Set(this, slowdown.Evaluate(pseudoTimer - pseudoGasTimeout));
                if(pseudoGasTip)
                    pseudoGasTip.isVisible = true;
            }

        } else if(pseudoGasTimeout <= pseudoTimer) {

            SloMoManager.Reset(this);
            if(pseudoGasTip)
                pseudoGasTip.isVisible = false;

            pseudoTimer = 0f;
        } else
            pseudoTimer = 0f;
    }
}
