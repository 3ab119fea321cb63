using UnityEngine;
using dependency;

public class DependancyBehaviour : MonoBehaviour
{
	public DependancyBehaviour()
	{
		// Registers from the constructor under the runtime type with an empty name.
		dependency.DependencyInjectionExt.RegisterDependency(this, GetType(), string.Empty);
	}

	/// <summary>
	/// Named Destroy, not OnDestroy, so Unity never calls it automatically.
	/// </summary>
	private void Destroy()
	{
		dependency.DependencyInjectionExt.UnregisterDependency<DependancyBehaviour>(this, string.Empty);
	}
}
