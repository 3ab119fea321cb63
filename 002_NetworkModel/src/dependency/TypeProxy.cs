using UnityEngine;

namespace dependency {
  /**
    Simple proxy class which can be linked with a implementation within another DLL.
    A dependency injector has to take care that when the class dependency is resolved that the
    class is actually instatiated.

    This is necessary to avoid incompatibility issues between different libraries on build targets
    such as ios.
   */
  public class TypeProxy<T> : DependencyResolverProxy where T : new() {

    public TypeProxy() {
    }

    /// <summary>
    /// Every call builds a new T and always sets resolveNeeded to true, so no instance is cached.
    /// </summary>
    public object Resolve(out bool resolveNeeded) {
      resolveNeeded = true;

      return new T();
    }
  }
}
