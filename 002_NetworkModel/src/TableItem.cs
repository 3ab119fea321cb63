/*
 * Serializable TableComment holding one comment string with plain get and set accessors.
 */
using System;
using UnityEngine;

[Serializable]
public class TableItem : TableComment{
	[SerializeField]public string comment;
	public void SetComment(string comment)
	{
		this.comment = comment;
	}

	public string GetComment()
	{
		return comment;
	}
}
