// Stand-in for the NGUI toolkit: UIInput — an editable text value with a caret. Typing (Insert, Backspace) runs
// onChange; setting value from code does not.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, Password }

	public InputType inputType = InputType.Standard;

	/// <summary>The object that gets the selection when Tab is pressed in this input.</summary>
	public GameObject selectOnTab;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	int mCaret;
	bool mSelected;

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; mCaret = mValue.Length; }
	}

	void OnSelect(bool isSelected)
	{
		mSelected = isSelected;
		if (isSelected) mCaret = mValue.Length;
	}

	/// <summary>Ends editing: the selection and caret state are dropped, the value stays.</summary>
	public void Cleanup() { mSelected = false; mCaret = mValue.Length; }

	/// <summary>Types text at the caret.</summary>
	public void Insert(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		mCaret = Mathf.Clamp(mCaret, 0, mValue.Length);
		mValue = mValue.Insert(mCaret, text);
		mCaret += text.Length;
		EventDelegate.Execute(onChange);
	}

	public void ProcessBackspace()
	{
		mCaret = Mathf.Clamp(mCaret, 0, mValue.Length);
		if (mCaret == 0) return;
		mValue = mValue.Remove(--mCaret, 1);
		EventDelegate.Execute(onChange);
	}

	public void ProcessLeftArrow() { mCaret = Mathf.Clamp(mCaret - 1, 0, mValue.Length); }
	public void ProcessRightArrow() { mCaret = Mathf.Clamp(mCaret + 1, 0, mValue.Length); }

	void OnKey(KeyCode key)
	{
		if (key == KeyCode.Tab && selectOnTab != null && mSelected) UICamera.selectedObject = selectOnTab;
	}
}
