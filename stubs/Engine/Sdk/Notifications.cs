// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications) and the OneSignal push
// SDK: local notifications are recorded and printed, never shown; OneSignal reports a player id and
// push token made once per install (kept in onesignal.json in the save folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Crown }

    public static class NotificationManager
    {
        static readonly List<int> pending = new List<int>();
        static int lastId;

        static NotificationManager() { Host.Resetting += () => { pending.Clear(); lastId = 0; }; }

        /// <summary>
        /// This stub ignores smallIconColor, smallIcon and silent, which the real plugin uses for
        /// the icon's tint, the small icon and whether the notification makes a sound.
        /// </summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell, bool silent = false)
        {
            pending.Add(++lastId);
            Host.Print(string.Format("[notification] #{0} in {1}: {2}: {3}", lastId, delay, title, message.Replace("\n", "\\n")));
            return lastId;
        }

        public static void CancelAll()
        {
            Host.Print("[notification] cancel all (" + pending.Count + " pending)");
            pending.Clear();
        }
    }
}

public class OneSignal
{
    public enum OSInFocusDisplayOption { None }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            Host.Print("[onesignal] in-focus display " + display);
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            Host.Print("[onesignal] settings" + string.Concat(settings.Select(s => " " + s.Key + "=" + s.Value)));
            return this;
        }

        public void EndInit() { Host.Print("[onesignal] init done"); }
    }

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        Host.Print("[onesignal] init " + appID);
        return new UnityBuilder();
    }

    public static void EnableSound(bool enable) { Host.Print("[onesignal] sound " + enable); }
    public static void EnableVibrate(bool enable) { Host.Print("[onesignal] vibrate " + enable); }
    public static void RegisterForPushNotifications() { Host.Print("[onesignal] register for push"); }
    public static void ClearOneSignalNotifications() { Host.Print("[onesignal] clear notifications"); }

    /// <summary>Calls back on the next frame with this install's ids.</summary>
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate)
    {
        var path = Path.Combine(Application.persistentDataPath, "onesignal.json");
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, JsonConvert.SerializeObject(new Dictionary<string, string> { { "playerId", Guid.NewGuid().ToString() }, { "pushToken", Guid.NewGuid().ToString("N") } }));
        }
        var ids = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        Host.Print("[onesignal] ids available: player " + ids["playerId"]);
        Host.After(0, () => inIdsAvailableDelegate(ids["playerId"], ids["pushToken"]));
    }
}
