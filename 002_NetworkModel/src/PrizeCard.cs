/*
 * Clickable card that lists its rewards one per line when enabled. On click it plays its animation
 * and marks itself selected, which the prize card screen counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PrizeCard : MonoBehaviour
{
	public UIButton cover;
	public UILabel label;
	public List<Reward> rewards;
	[NonSerialized]
	public bool seleted = false;

	void Awake()
	{
		cover.onClick.Add(new EventDelegate(this, "OnClick"));
	}

	void OnEnable()
	{
		label.text = string.Empty;
		foreach (var r in rewards)
		{
			label.text += r.ToString() + "\n";
		}
	}

	void OnClick()
	{
		GetComponent<Animation>().Play();
		seleted = true;
	}
}
