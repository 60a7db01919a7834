// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, app events and a login that succeeds
// with a local access token; nothing is sent. The device's one account keeps its token in
// facebook_token in persistentDataPath: init restores it, each login gives it again, log out drops it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }

    sealed class LoginResult : ILoginResult
    {
        /// <summary>
        /// Every login here succeeds with no error or cancel, and the permissions are only printed,
        /// while the SDK's login can report either.
        /// </summary>
        public string Error { get { return null; } }
        public bool Cancelled { get { return false; } }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString) { TokenString = tokenString; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
    }

    public sealed class FB
    {
        static FB() { Host.Resetting += () => { IsInitialized = false; AccessToken.CurrentAccessToken = null; }; }

        static string TokenFile { get { return Path.Combine(Application.persistentDataPath, "facebook_token"); } }

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Host.Print("[facebook] init");
            Host.After(0, () =>
            {
                IsInitialized = true;
                if (File.Exists(TokenFile)) AccessToken.CurrentAccessToken = new AccessToken(File.ReadAllText(TokenFile));
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp() { Host.Print("[facebook] activate app"); }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Host.Print("[facebook] app event " + logEvent + " " + valueToSum + string.Concat((parameters ?? new Dictionary<string, object>()).Select(p => " " + p.Key + "=" + p.Value)));
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Host.Print("[facebook] log in with " + string.Join(",", permissions ?? new string[0]));
            Host.After(0, () =>
            {
                if (!File.Exists(TokenFile))
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(TokenFile, "EAA" + Guid.NewGuid().ToString("N"));
                }
                AccessToken.CurrentAccessToken = new AccessToken(File.ReadAllText(TokenFile));
                if (callback != null) callback(new LoginResult());
            });
        }

        public static void LogOut()
        {
            Host.Print("[facebook] log out");
            AccessToken.CurrentAccessToken = null;
            File.Delete(TokenFile);
        }
    }
}
