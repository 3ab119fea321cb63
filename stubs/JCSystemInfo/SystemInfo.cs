// Stand-in for the JCSystemInfo native plugin (the app's version as the platform reports it): off-device the version
// is the one the engine stand-in's Application reports.
namespace JCSystemInfo
{
    public static class SystemInfo
    {
        public static string Version => UnityEngine.Application.version;
    }
}
