/*
 * Attribute for fields that marks a dependency, with an optional Name that defaults to the empty
 * string, plus NotRequired and ReplaceNonNull flags.
 */
using System;

namespace dependency
{
	[AttributeUsage(AttributeTargets.Field)]
	public class DependencyAttribute : Attribute
	{
		string _name = string.Empty;

		public bool ReplaceNonNull { get; set; }

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public bool NotRequired { get; set; }

		public DependencyAttribute()
		{
		}
	}
}
