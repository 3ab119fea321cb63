/*
 * Options screen that binds the sound, music, vibration and metric/imperial toggles to Settings
 * and saves the profile on each change. It can also switch the language. OnAwake wires the toggle
 * callbacks once, and Init, run on every enable, copies the current settings into the toggles and
 * snaps their animators to match. A language choice is applied one second after the last toggle
 * change or when the screen is popped, and a successful switch saves the language and reloads the
 * garage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OptionsScreen : IScreen
{
	[Serializable]
	public class LangToggle
	{
		public LocaleContainer.Lang lang;

		public UIToggle button;
	}

	[SerializeField]
	protected UILabel titleLabel;

	[SerializeField]
	protected UIToggle sound;

	[SerializeField]
	protected UIToggle music;

	[SerializeField]
	protected UIToggle vibration;

	[SerializeField]
	protected UIToggle metric;

	[SerializeField]
	protected UIToggle imperial;

	[SerializeField]
	protected UILabel version;

	[SerializeField]
	protected UIButton moreGameButton;

	[Header("Settings")]
	[SerializeField]
	protected UIToggle settings;

	[SerializeField]
	protected GameObject settingsGroup;

	[Header("Languages")]
	[SerializeField]
	protected UIToggle languages;

	[SerializeField]
	protected GameObject languagesGroup;

	public List<LangToggle> langTouggles;

	protected AnimatorState vibraState;

	protected BoxCollider vibraCollider;

	protected bool langSelect;

	/// <summary>
	/// Holds the bank button state captured in OnAwake and restored in OnPop, because Init forces
	/// the button on while this screen is shown.
	/// </summary>
	protected bool isBankWasEnabled;

	/// <summary>
	/// Lets only the newest OnLangWait coroutine act; older ones see a changed id and stop.
	/// </summary>
	private int workerId;

	public override void OnPop()
	{
		CarInfoDesk.Instance.bankButtonEnable = isBankWasEnabled;
		base.OnPop();
		if (langSelect)
		{
			DoSwitch();
		}
	}

	protected void OnLang()
	{
		StartCoroutine(OnLangWait());
	}

	private IEnumerator OnLangWait()
	{
		// Each language toggle change increments the id, so several changes within the one-second
		// wait collapse into a single DoSwitch for the last one.
		int currId = ++workerId;
		yield return new WaitForSeconds(1f);
		if (currId != workerId)
		{
			yield break;
		}
		DoSwitch();
	}

	private void DoSwitch()
	{
		// Uses the first toggle that is on, and the loop stops there whether or not SelectLang
		// succeeds. The profile is saved and the garage reloaded only when SelectLang returns
		// true.
		for (int i = 0; i < langTouggles.Count; i++)
		{
			if (langTouggles[i].button.value)
			{
				if (LocaleContainer.Instance.SelectLang(langTouggles[i].lang))
				{
					Notifications.SetNotificationTranslations();
					Settings.Instance.profile.LangSelected = (int)langTouggles[i].lang;
					Settings.Instance.SaveProfile();
					ActionButton.LoadGarage();
				}
				break;
			}
		}
	}

	private void Awake()
	{
		OnAwake();
	}

	protected virtual void OnAwake()
	{
		isBankWasEnabled = CarInfoDesk.Instance.bankButtonEnable;
		vibraState = vibration.GetComponent<AnimatorState>();
		vibraCollider = vibration.GetComponent<BoxCollider>();
		sound.onChange.Add(new EventDelegate(UpdateSound));
		music.onChange.Add(new EventDelegate(UpdateMusic));
		vibration.onChange.Add(new EventDelegate(UpdateVibration));
		// Settings is forced on before OnGroup runs, so the settings group starts visible and the
		// languages group hidden.
		settings.value = true;
		settings.onChange.Add(new EventDelegate(OnGroup));
		OnGroup();
		UIEventListener.Get(metric.gameObject).onClick += delegate
		{
			UpdateMetric();
		};
		UIEventListener.Get(imperial.gameObject).onClick += delegate
		{
			UpdateImperial();
		};
		version.gameObject.SetActive(Application.platform == RuntimePlatform.Android);
		// The language toggles are set up only when a GarageMenu is in the screen stack and a
		// LocaleContainer exists. Each toggle is turned on if it matches the current language, and
		// all of them share one OnLang delegate.
		if (ScreenController.instance.ScreenInStack<GarageMenu>() && LocaleContainer.Instance)
		{
			titleLabel.gameObject.SetActive(false);
			moreGameButton.gameObject.SetActive(!Settings.TvVersion);
			settings.gameObject.SetActive(true);
			EventDelegate item = new EventDelegate(OnLang);
			for (int i = 0; i < langTouggles.Count; i++)
			{
				langTouggles[i].button.value = LocaleContainer.Instance.Current == langTouggles[i].lang;
				langTouggles[i].button.onChange.Add(item);
			}
			langSelect = true;
		}
		else
		{
			titleLabel.gameObject.SetActive(true);
			moreGameButton.gameObject.SetActive(false);
			settings.gameObject.SetActive(false);
			languages.gameObject.SetActive(false);
			langSelect = false;
		}
		titleLabel.gameObject.SetActive(true);
		moreGameButton.gameObject.SetActive(false);
		settings.gameObject.SetActive(false);
		languages.gameObject.SetActive(false);
	}

	protected void OnGroup()
	{
		settingsGroup.SetActive(settings.value);
		languagesGroup.SetActive(!settings.value);
		StartCoroutine(ImmediatelyTransactions());
	}

	public static string Version()
	{
		return $"{GooglePlayDownloader.GetVersion().ToString()}{string.Empty}{string.Empty}.{"20568"}";
	}

	public static string GetVendorName()
	{
		return "g";
	}

	private void OnEnable()
	{
		Init();
	}

	protected virtual void Init()
	{
		sound.value = Settings.Instance.soundEnabled;
		music.value = Settings.Instance.MusicEnabled;
		vibration.value = Settings.Instance.vibraEnabled;
		metric.value = Settings.Instance.metric;
		imperial.value = !Settings.Instance.metric;
		if (version)
		{
			version.text = Version();
		}
		// Without vibration hardware, the toggle is locked and its collider disabled so it cannot
		// be pressed.
		vibraState.locked = !HapticIntegration.HasVibra();
		vibraCollider.enabled = HapticIntegration.HasVibra();
		// The music toggle cannot be pressed while ExternalMusicPlayer.isPlaying is true, and
		// UpdateMusic leaves the setting unchanged in that case.
		music.GetComponent<Collider>().enabled = !ExternalMusicPlayer.isPlaying;
		UpdateMetricInput();
		StartCoroutine(ImmediatelyTransactions());
		if (CarInfoDesk.Instance)
		{
			CarInfoDesk.Instance.bankButtonEnable = true;
		}
		ScreenController.UpdatePlatformFilterComponents(this);
	}

	/// <summary>
	/// Fires immediatelyOn or immediatelyOff on each active toggle animator, waits one frame, then
	/// resets both triggers on all of them so none stays pending.
	/// </summary>
	private IEnumerator ImmediatelyTransactions()
	{
		UIToggle[] toggles = GetComponentsInChildren<UIToggle>();
		foreach (UIToggle toggle in toggles)
		{
			Animator anim = toggle.GetComponent<Animator>();
			if (anim.isActiveAndEnabled)
			{
				string trigger = (toggle.value ? "immediatelyOn" : "immediatelyOff");
				anim.SetTrigger(trigger);
			}
		}
		yield return null;
		UIToggle[] toggles2 = toggles;
		foreach (UIToggle toggle2 in toggles2)
		{
			Animator component = toggle2.GetComponent<Animator>();
			component.ResetTrigger("immediatelyOn");
			component.ResetTrigger("immediatelyOff");
		}
	}

	protected void UpdateSound()
	{
		bool soundEnabled = Settings.Instance.soundEnabled;
		Settings.Instance.soundEnabled = sound.value;
		Settings.Instance.SaveProfile();
		Settings.Instance.Apply();
		// The press sound plays only when sound goes from off to on, after Apply has taken effect.
		if (sound.value && !soundEnabled)
		{
			sound.GetComponent<PlaySound2>().OnPress(true);
		}
	}

	protected void UpdateMusic()
	{
		if (!ExternalMusicPlayer.isPlaying)
		{
			Settings.Instance.musicEnabled = music.value;
		}
		Settings.Instance.SaveProfile();
		Settings.Instance.Apply();
	}

	/// <summary>
	/// Metric and imperial act as a radio pair: clicking either one sets the other to the opposite
	/// value, and both paths save through UpdateMetric.
	/// </summary>
	protected void UpdateImperial()
	{
		metric.value = !imperial.value;
		UpdateMetric();
	}

	protected void UpdateMetric()
	{
		imperial.value = !metric.value;
		Settings.Instance.metric = metric.value;
		Settings.Instance.SaveProfile();
		// Key navigation moves to the unit that is not selected, which is the one
		// WaitAndSetMetricInput leaves clickable.
		UIKeyNavigation.SelectKeyNavigation(Settings.Instance.metric ? imperial.GetComponent<UIKeyNavigation>() : metric.GetComponent<UIKeyNavigation>());
		UpdateMetricInput();
	}

	protected void UpdateMetricInput()
	{
		StartCoroutine(WaitAndSetMetricInput());
	}

	protected IEnumerator WaitAndSetMetricInput()
	{
		// Waits one frame before changing collider input; the selected unit's collider gets false
		// and the other gets true.
		yield return null;
		ScreenController.ScreenInput.SetColliderInput(metric.GetComponent<BoxCollider>(), !Settings.Instance.metric);
		ScreenController.ScreenInput.SetColliderInput(imperial.GetComponent<BoxCollider>(), Settings.Instance.metric);
	}

	protected void UpdateVibration()
	{
		Settings.Instance.vibraEnabled = vibration.value;
		Settings.Instance.SaveProfile();
	}
}
