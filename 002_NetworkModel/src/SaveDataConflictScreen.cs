/*
 * Dialog that resolves a conflict between the device save and a remote save: the player picks one
 * and then confirms. Show pushes the screen and stores the remote timestamp and a callback. In the
 * question state, yes leads to ConfirmationRestore and no to ConfirmationOverwrite, and no on
 * either confirmation returns to the question. Confirming pops the screen and calls the callback
 * with true for restore or false for overwrite. Each state or timestamp change repaints both dates
 * and shows only the group whose state matches.
 */
using System;
using System.Globalization;
using UnityEngine;

public class SaveDataConflictScreen : IScreen
{
	public enum State
	{
		Question,
		ConfirmationRestore,
		ConfirmationOverwrite
	}

	[Serializable]
	public class StateGroup
	{
		public State state;

		public GameObject group;

		public UIButton yes;

		public UIButton no;
	}

	private State _state;

	public StateGroup saveConflictQuestion;

	public StateGroup saveFromCloud;

	public StateGroup saveFromDevice;

	public UILabel deviceSaveDate;

	public UILabel iCloudSaveDate;

	public Action<bool> resultHandle;

	private DateTime _lastTimeStamp;

	public State state
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			Repaint();
			if (this.OnStateChanged != null)
			{
				this.OnStateChanged();
			}
		}
	}

	public DateTime lastTimeStamp
	{
		get
		{
			return _lastTimeStamp;
		}
		set
		{
			_lastTimeStamp = value;
			Repaint();
		}
	}

	public event Action OnStateChanged;

	private void Awake()
	{
		saveConflictQuestion.yes.onClick.Add(new EventDelegate(delegate
		{
			state = State.ConfirmationRestore;
		}));
		saveConflictQuestion.no.onClick.Add(new EventDelegate(delegate
		{
			state = State.ConfirmationOverwrite;
		}));
		saveFromCloud.yes.onClick.Add(new EventDelegate(Continue));
		saveFromCloud.no.onClick.Add(new EventDelegate(delegate
		{
			state = State.Question;
		}));
		saveFromDevice.yes.onClick.Add(new EventDelegate(Continue));
		saveFromDevice.no.onClick.Add(new EventDelegate(delegate
		{
			state = State.Question;
		}));
	}

	private void OnEnable()
	{
		// Each enable starts again at the question, which also repaints and raises OnStateChanged.
		state = State.Question;
	}

	private void Repaint()
	{
		DateTimeFormatInfo dateTimeFormat = CultureInfo.CurrentCulture.DateTimeFormat;
		// Both dates are shown in local time using the current culture's format.
		deviceSaveDate.text = Settings.Instance.GetTimeStamp().ToLocalTime().ToString(dateTimeFormat);
		iCloudSaveDate.text = lastTimeStamp.ToLocalTime().ToString(dateTimeFormat);
		StateGroup[] groups = new StateGroup[3]
		{
			saveConflictQuestion,
			saveFromCloud,
			saveFromDevice
		};
		foreach (StateGroup stateGroup in groups)
		{
			stateGroup.group.SetActive(stateGroup.state == state);
		}
	}

	private void Continue()
	{
		// Does nothing in the question state; otherwise resultHandle is cleared after it runs.
		if (_state != State.Question)
		{
			if (ScreenController.instance != null)
			{
				ScreenController.instance.PopScreen();
			}
			resultHandle(_state == State.ConfirmationRestore);
			resultHandle = null;
		}
	}

	private void Back()
	{
		state = State.Question;
		Repaint();
	}

	public static void Show(DateTime lastTimeStamp, Action<bool> resultHandle)
	{
		SaveDataConflictScreen saveDataConflictScreen = ScreenController.instance.PushScreen<SaveDataConflictScreen>();
		saveDataConflictScreen.lastTimeStamp = lastTimeStamp;
		saveDataConflictScreen.resultHandle = resultHandle;
	}
}
