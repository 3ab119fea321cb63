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
	/// Called from OnDestroy; unregisters under the runtime type the constructor registered.
	/// </summary>
	private void Destroy()
	{
		dependency.DependencyInjectionExt.Injector.Unregister(GetType(), string.Empty);
	}

	private void OnDestroy()
	{
		Destroy();
	}
}
