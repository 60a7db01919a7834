// Stand-in for Fabric Answers and Crashlytics (Fabric.Answers, Fabric.Crashlytics): each call prints what
// would have been reported.
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogLevelStart(string level) { Host.Print("[answers] level start " + level); }

        public static void LogLevelEnd(string level, double? score = null, bool? success = null)
        {
            Host.Print("[answers] level end " + level + " score " + score + " success " + success);
        }
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetKeyValue(string key, string value) { Host.Print("[crashlytics] key " + key + "=" + value); }
        public static void SetUserIdentifier(string identifier) { Host.Print("[crashlytics] user " + identifier); }
    }
}
