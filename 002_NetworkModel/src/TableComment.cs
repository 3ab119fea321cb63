using System;

/// <summary>Serializable base of table items that carry a comment.</summary>
[Serializable]
public class TableComment
{
}
