/*
 * Shows the registered login on push. On pop during a race, it calls SloMoManager.Set with 1
 * before the base pop.
 */
using UnityEngine;

public class GSRegistrationCompleteScreen : IScreen {
    [SerializeField] private UILabel _mailLabel;

    public override void OnPush() {
        base.OnPush();
        _mailLabel.text = JcConnectionHelper.JcLogin.Login;
    }

    public override void OnPop() {
        if (Race.Instance)
            SloMoManager.Set(Race.Instance, 1f, true);
        base.OnPop();
    }
}
