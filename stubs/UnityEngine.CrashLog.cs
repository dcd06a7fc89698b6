// Stand-in for Unity's crash reporting service (UnityEngine.CrashLog): there is nothing to report to,
// so Init has nothing to do.
namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string projectId, string version, string userId) { }
    }
}
