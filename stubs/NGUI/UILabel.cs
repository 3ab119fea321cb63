// Stand-in for the NGUI toolkit: UILabel, a widget showing text (the text and its look are kept, nothing is drawn).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum BlendingType { Normal, Additive }

	[SerializeField] string mText = "";

	public string text
	{
		get { return mText; }
		set { string v = value ?? ""; if (mText != v) { mText = v; MarkAsChanged(); } }
	}
}
