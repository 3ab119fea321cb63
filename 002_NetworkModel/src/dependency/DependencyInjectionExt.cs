using System;
using UnityEngine;

namespace dependency
{
    /// <summary>Gives the object a dependency resolves to; resolveNeeded asks for its own fields to be injected.</summary>
    public interface DependencyResolverProxy
    {
        object Resolve(out bool resolveNeeded);
    }

    public delegate object DependencyResolverProxyDelegate(out bool resolveNeeded);

    /// <summary>Always the same registered instance, already built.</summary>
    public class InstancyProxy<T> : DependencyResolverProxy
    {
        readonly T instance;

        public InstancyProxy(T instance)
        {
            this.instance = instance;
        }

        public object Resolve(out bool resolveNeeded)
        {
            resolveNeeded = false;
            return instance;
        }
    }

    public class DelegateProxy : DependencyResolverProxy
    {
        readonly DependencyResolverProxyDelegate resolver;

        public DelegateProxy(DependencyResolverProxyDelegate resolver)
        {
            this.resolver = resolver;
        }

        public object Resolve(out bool resolveNeeded)
        {
            return resolver(out resolveNeeded);
        }
    }

    /// <summary>Lives in the scene that registered dependencies; when the scene unloads they are dropped.</summary>
    public class DependencyUnloader : MonoBehaviour
    {
        public DependencyInjection toUnload;

        void OnDestroy()
        {
            if (toUnload != null)
                toUnload.Clear();
        }
    }

    /// <summary>The game's one injector, reached from any object: register under a type and name, resolve by them.</summary>
    public static class DependencyInjectionExt
    {
        public static readonly DependencyInjection Injector = new DependencyInjection();

        public static void RegisterDependency<T>(this T obj, string name = "")
        {
            Injector.Register<T>(obj, name ?? string.Empty);
        }

        public static void RegisterDependency(this object obj, Type type, string name = "")
        {
            Injector.Register(obj, type, name ?? string.Empty);
        }

        public static void UnregisterDependency<T>(this T obj, string name = "")
        {
            Injector.Unregister<T>(name ?? string.Empty);
        }

        public static T ResolveType<T>(this object context, string name = "", bool allowNull = false)
        {
            return Injector.Resolve<T>(name ?? string.Empty, allowNull);
        }

        /// <summary>What is registered under the name, or def when nothing is (e.g. a per-track marker falling back to the common one).</summary>
        public static T ResolveTypeDef<T>(this object context, T def, string name = "", bool allowNull = true)
        {
            var result = Injector.Resolve<T>(name ?? string.Empty, allowNull);
            var unityObject = result as UnityEngine.Object;
            return result == null || (!ReferenceEquals(unityObject, null) && unityObject == null) ? def : result;
        }

        public static void ResolveObject<T>(this object context, out T result, string name = "", bool allowNull = false)
        {
            result = Injector.Resolve<T>(name ?? string.Empty, allowNull);
        }

        /// <summary>Fills the object's [Dependency] fields.</summary>
        public static void ResolveDependencies(this object obj)
        {
            Injector.Resolve(obj);
        }
    }
}
