/*
 * Base class whose constructor passes each new instance to
 * DependencyInjectionExt.ResolveDependencies to fill its dependencies.
 */
namespace dependency
{
	public class DependencyTarget
	{
		public DependencyTarget()
		{
			dependency.DependencyInjectionExt.ResolveDependencies(this);
		}
	}
}
