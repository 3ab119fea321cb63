/*
 * DependencyAttribute variant whose constructor sets NotRequired to true by default.
 */
using System;

namespace dependency
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PreloadAttribute : DependencyAttribute
	{
		public PreloadAttribute()
		{
			NotRequired = true;
		}
	}
}
