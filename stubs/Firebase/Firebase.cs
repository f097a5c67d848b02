// Stand-in for the Firebase SDK (app and analytics): the dependency check answers Available and
// analytics calls are only logged. No data leaves the machine.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdating,
        UnavailableUpdaterequired,
        UnavailableOther
    }

    public class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            // Answers at once with a finished task, so a continuation runs without waiting,
            // whereas the SDK first checks, and may update, Google Play services on Android.
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Debug.Log("FirebaseAnalytics: collection enabled = " + enabled);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("FirebaseAnalytics: " + name + " " + string.Join(", ", System.Array.ConvertAll(parameters, p => p.ToString())));
        }
    }

    public class Parameter
    {
        private readonly string _name;
        private readonly string _value;

        public Parameter(string name, string value)
        {
            _name = name;
            _value = value;
        }

        public override string ToString()
        {
            return _name + "=" + _value;
        }
    }
}
