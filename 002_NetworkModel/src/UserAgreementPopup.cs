/*
 * Agreement popup whose OK button works only while the toggle is checked; pressing it records
 * acceptance in the profile and saves it.
 */
using UnityEngine;

using NetworkModel;

public class UserAgreementPopup : IScreen {
	public UIToggle toggle;
	public UIButton okBtn;

	void Update()
	{
		okBtn.isEnabled = toggle.value;
	}

	void Awake()
	{
		okBtn.onClick.Add(new EventDelegate(() =>
			{
                Settings.Instance.profile.ProgressEvents.UserAgreement = true;
				Settings.Instance.SaveProfile();
			}));
	}
}
