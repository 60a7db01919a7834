// Stand-in for the Firebase Unity SDK (Firebase, .Analytics, .Auth, .Database, .Extensions, .RemoteConfig): nothing is
// sent; analytics print, sign-in gives a local user whose uid follows from the Facebook token, the
// database is a JSON tree kept in firebase_database.json and remote config fetches the values published
// in remote_config.json (a name-to-value object; without it the defaults stand), both in
// persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static FirebaseApp Create()
        {
            Host.Print("[firebase] app create");
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly long value;
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static string EventLevelUp { get { return "level_up"; } }
        public static string ParameterLevel { get { return "level"; } }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Host.Print("[firebase] log event " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }

        public static void SetUserProperty(string name, string property) { Host.Print("[firebase] user property " + name + "=" + property); }
    }
}

namespace Firebase.Auth
{
    public class Credential
    {
        internal readonly string provider, token;
        internal Credential(string provider, string token) { this.provider = provider; this.token = token; }
    }

    public static class FacebookAuthProvider
    {
        public static Credential GetCredential(string accessToken) { return new Credential("facebook.com", accessToken); }
    }

    public class FirebaseUser
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public sealed class FirebaseAuth
    {
        public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

        /// <summary>The same token always signs in to the same user.</summary>
        public Task<FirebaseUser> SignInWithCredentialAsync(Credential credential)
        {
            var uid = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(credential.token))).Substring(0, 28).ToLowerInvariant();
            // Sign-in never fails here and the display name is fixed, whereas Firebase rejects a
            // token it cannot verify and takes the name from the provider's profile.
            var user = new FirebaseUser { UserId = uid, DisplayName = "Local Player" };
            Host.Print("[firebase] sign in with " + credential.provider + ": user " + user.UserId);
            return Task.FromResult(user);
        }
    }
}

namespace Firebase.Database
{
    public class DatabaseError
    {
        public string Message { get; internal set; }
    }

    public class DataSnapshot
    {
        readonly JToken token;
        internal DataSnapshot(JToken token) { this.token = token; }
        /// <summary>
        /// For a node with children this returns the JToken itself, whereas Firebase gives a
        /// dictionary of the child values.
        /// </summary>
        public object Value { get { return token is JValue v ? v.Value : token; } }
        public string GetRawJsonValue() { return token == null ? null : token.ToString(Formatting.None); }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class Query
    {
        internal readonly string path;
        internal Query(string path) { this.path = path; }
        public DatabaseReference Reference { get { return new DatabaseReference(path); } }

        /// <summary>Raised on a later frame: once on subscribe and after each write at, under or above this path.</summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { FirebaseDatabase.listeners.Add((this, value)); FirebaseDatabase.Raise(this, value); }
            remove { FirebaseDatabase.listeners.RemoveAll(l => l.query.path == path && l.handler == value); }
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            var snapshot = FirebaseDatabase.Read(path);
            Host.Print("[firebase] get " + path + " = " + (snapshot.GetRawJsonValue() ?? "null"));
            return Task.FromResult(snapshot);
        }
    }

    public sealed class DatabaseReference : Query
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        internal DatabaseReference(string path) : base(path) { }
        public DatabaseReference Child(string pathString) { return new DatabaseReference(path + "/" + pathString.Trim('/')); }
        public Task SetRawJsonValueAsync(string jsonValue) { return FirebaseDatabase.Write(path, JsonConvert.DeserializeObject<JToken>(jsonValue, settings)); }
        public Task SetValueAsync(object value) { return SetRawJsonValueAsync(JsonConvert.SerializeObject(value)); }
    }

    public sealed class FirebaseDatabase
    {
        static JToken root;
        internal static readonly List<(Query query, EventHandler<ValueChangedEventArgs> handler)> listeners = new List<(Query, EventHandler<ValueChangedEventArgs>)>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "firebase_database.json"); } }

        static FirebaseDatabase()
        {
            Load();
            Host.Resetting += () => { Load(); listeners.Clear(); };
        }

        static void Load() { root = File.Exists(FilePath) ? JToken.Parse(File.ReadAllText(FilePath)) : null; }

        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference { get { return new DatabaseReference(""); } }

        static string[] Keys(string path) { return path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries); }

        internal static DataSnapshot Read(string path)
        {
            var token = root;
            foreach (var key in Keys(path)) token = token is JObject o ? o[key] : null;
            return new DataSnapshot(token == null ? null : token.DeepClone());
        }

        internal static Task Write(string path, JToken value)
        {
            Host.Print("[firebase] set " + path + " = " + (value == null ? "null" : value.ToString(Formatting.None)));
            var keys = Keys(path);
            if (value != null && value.Type == JTokenType.Null) value = null;
            if (keys.Length == 0) root = value;
            else
            {
                if (!(root is JObject)) root = new JObject();
                var node = (JObject)root;
                foreach (var key in keys.Take(keys.Length - 1))
                {
                    if (!(node[key] is JObject next)) node[key] = next = new JObject();
                    node = next;
                }
                // Removing the last child leaves an empty object on its parent, and an empty
                // object can be stored, so a later read gives {}. Firebase's database keeps no
                // empty nodes and would give null.
                if (value == null) node.Remove(keys.Last());
                else node[keys.Last()] = value;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, root == null ? "{}" : root.ToString());
            foreach (var l in listeners.Where(l => (path + "/").StartsWith(l.query.path + "/") || (l.query.path + "/").StartsWith(path + "/")).ToArray())
                Raise(l.query, l.handler);
            return Task.CompletedTask;
        }

        /// <summary>Handlers run on the main loop with the value stored when they run.</summary>
        internal static void Raise(Query query, EventHandler<ValueChangedEventArgs> handler)
        {
            // DatabaseError is never set, so a listener here never sees the permission or network
            // errors that Firebase can report.
            Host.After(0, () => handler(query, new ValueChangedEventArgs { Snapshot = Read(query.path) }));
        }
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>The continuation runs on the main loop, between frames.</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            return task.ContinueWith(continuation, Host.MainLoop);
        }
    }
}

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Pending }

    public sealed class ConfigInfo
    {
        public DateTime FetchTime { get; internal set; }
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        internal string text;
        public string StringValue { get { return text ?? ""; } }
        public long LongValue { get { long.TryParse(text, out var v); return v; } }
        public bool BooleanValue { get { bool.TryParse(text, out var v); return v; } }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;

        static FirebaseRemoteConfig() { Host.Resetting += () => { values.Clear(); fetched = null; Info = new ConfigInfo(); }; }

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            foreach (var pair in defaults) values[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            Host.Print("[firebase] config defaults " + string.Join(",", defaults.Keys));
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // The cacheExpiration argument is ignored, and every fetch reads the file again, while
            // Firebase keeps serving cached values until they expire.
            var path = Path.Combine(Application.persistentDataPath, "remote_config.json");
            fetched = (File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject()).Properties()
                .ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None));
            Info = new ConfigInfo { FetchTime = DateTime.UtcNow, LastFetchStatus = LastFetchStatus.Success };
            Host.Print("[firebase] config fetch: " + (fetched.Count == 0 ? "no remote values" : string.Join(",", fetched.Keys)));
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            bool activated = fetched != null;
            if (activated) foreach (var pair in fetched) values[pair.Key] = pair.Value;
            fetched = null;
            Host.Print("[firebase] config activate fetched: " + activated);
            return activated;
        }

        public static ConfigValue GetValue(string key)
        {
            var value = new ConfigValue { text = values.TryGetValue(key, out var text) ? text : null };
            Host.Print("[firebase] config " + key + " = " + value.StringValue);
            return value;
        }
    }
}
