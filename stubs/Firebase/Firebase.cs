// Stand-in for the Firebase Unity SDK (Firebase.FirebaseApp, Firebase.Analytics.FirebaseAnalytics):
// dependencies are always present here; analytics calls are recorded in the log (Debug.Log).
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public sealed class FirebaseApp
    {
        public static DependencyStatus CheckDependencies() => DependencyStatus.Available;

        /// <summary>
        /// Completes at once and changes nothing, whereas the Firebase SDK tries to repair missing
        /// dependencies such as Google Play services on Android.
        /// </summary>
        public static Task FixDependenciesAsync() => Task.FromResult(0);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string Name { get; }
        internal string Value { get; }
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public override string ToString() => Name + "=" + Value;
    }

    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        static bool collectionEnabled = true;

        static void Record(string what)
        {
            if (collectionEnabled) Debug.Log("FirebaseAnalytics: " + what);
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled) => collectionEnabled = enabled;

        public static void SetUserProperty(string name, string property) => Record($"user property {name} = {property}");

        public static void SetUserId(string userId) => Record("user id " + userId);

        public static void LogEvent(string name, string parameterName, string parameterValue) => Record($"event {name} ({parameterName}={parameterValue})");

        public static void LogEvent(string name, params Parameter[] parameters) =>
            Record($"event {name} ({string.Join(", ", parameters.Select(p => p.ToString()))})");
    }
}
