/*
 * Ties one UIToggle to either the music or the sound setting. Start copies the stored profile
 * option into the toggle, and OnStateChanged writes the toggle's value back through Settings and
 * applies it.
 */
using UnityEngine;

public class SettingSetter : MonoBehaviour
{
	public enum SettingType
	{
		MusicEnabled,
		SoundEnabled
	}

	public UIToggle toggle;

	public SettingType settingType;

	public bool settingValue
	{
		get
		{
			switch (settingType)
			{
			case SettingType.MusicEnabled:
				return Settings.Instance.profile.Options.MusicEnabled;
			case SettingType.SoundEnabled:
				return Settings.Instance.profile.Options.SoundEnabled;
			// Any other setting type reads as false and is not written, though the setter still
			// calls Apply.
			default:
				return false;
			}
		}
		set
		{
			switch (settingType)
			{
			case SettingType.MusicEnabled:
				Settings.Instance.musicEnabled = value;
				break;
			case SettingType.SoundEnabled:
				Settings.Instance.soundEnabled = value;
				break;
			}
			Settings.Instance.Apply();
		}
	}

	private void Start()
	{
		if (toggle)
		{
			toggle.value = settingValue;
		}
	}

	public void OnStateChanged()
	{
		if (toggle)
		{
			settingValue = toggle.value;
		}
	}
}
