/*
 * Wraps Firebase for three jobs: tunable settings from Remote Config, sign-in, and a per-user
 * record in Realtime Database. Init registers the public fields as defaults and starts a fetch; a
 * successful fetch overwrites those fields in place, so readers always see the latest applied
 * values. AuthWithFacebook signs in, stores the uid and then starts InitDatabase. InitDatabase
 * loads the record at users/uid into GameData or creates it, and subscribes to changes. The Set
 * methods write single fields to that record only after InitDatabase has finished. Each write
 * comes back through HandleUserValueChanged, which copies the record into GameData.user and
 * refreshes the visible scene text.
 */
using DG;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class FirebaseManager : DGSingleton<FirebaseManager>
{  
    /// <summary>
    /// These values serve as local defaults until a fetch succeeds. Each field's name is also its
    /// Remote Config key, both in InitConfig and in OnFetchConfigComplete.
    /// </summary>
    public int ADS_PLAY_COUNT_LIMIT = 1;
    public int ADS_TIME_LIMIT = 180;
    public int ADS_LAUNCH_TIME_LIMIT = 180;
    public bool SHOW_ADS_ON_FAIL = true;
    public int REVIEW_POPUP_LEVEL = 20;
    public int REVIEW_POPUP_ID = 1;
    public int REVIEW_POPUP_IOS_NATIVE_LEVEL = 20;
    public int REVIEW_POPUP_IOS_NATIVE_ID = 1;
    public bool REVIEW_POPUP_IOS_NATIVE_WITH_UI = false;

    public int INHOUSE_REFRESH_TIME = 30;
    /// <summary>
    /// This is a JSON array of objects with name and clickUrl fields, which InHouse.Initialize
    /// parses into banner entries.
    /// </summary>
    public string INHOUSE_DATA = "[{\"name\":\"Bingo\",\"clickUrl\":\"http://onelink.to/bingobay\"},{\"name\":\"StarLink\",\"clickUrl\":\"http://onelink.to/starlink\"},{\"name\":\"CubyLink\",\"clickUrl\":\"http://onelink.to/cubylink\"},{\"name\":\"Candy\",\"clickUrl\":\"http://onelink.to/candypop\"},{\"name\":\"Block\",\"clickUrl\":\"http://onelink.to/blockpuzzleking\"},{\"name\":\"Golf\",\"clickUrl\":\"http://onelink.to/pixelgolf\"},{\"name\":\"IceCream\",\"clickUrl\":\"http://onelink.to/icesweet\"},{\"name\":\"Cannon\",\"clickUrl\":\"http://onelink.to/cannon\"},{\"name\":\"Brixta\",\"clickUrl\":\"http://onelink.to/brixmasher\"}]";

    public int TUTORIAL_ADS_FREE_LEVEL = 30;

    /// <summary>
    /// Set only when a sign-in succeeds. It becomes the child key under "users", so InitDatabase
    /// must not run before it is filled.
    /// </summary>
    string uid = string.Empty;

    public bool isInitialized = false;
    private Action onConfigComplete;

    /// <summary>
    /// The flag makes repeated calls harmless. The config fetch is started without a callback.
    /// </summary>
    public void Init()
    {
        if (!isInitialized)
        {
            FirebaseApp.Create();

            InitConfig(null);            

            isInitialized = true;
        }
    }

    DatabaseReference dataUser;

    /// <summary>
    /// Waits by yielding one frame at a time until the task ends. A fault is only logged, not
    /// thrown, so callers must check the task's state themselves after yielding on this.
    /// </summary>
    public IEnumerator WaitTask(Task task)
    {
        while (!(task.IsCompleted))
        {
            yield return null;
        }
        if (task.IsFaulted)
        {
            Debug.LogError(task.Exception);
        }
    }

    bool isDatabaseInit = false;
    bool isAuthenticated = false;
    /// <summary>
    /// The guard flips only inside the success callback. A canceled or failed sign-in leaves it
    /// false, so a later call can try again.
    /// </summary>
    public void AuthWithFacebook(string accessToken)
    {
        if (!isAuthenticated)
        {
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            Credential credential = FacebookAuthProvider.GetCredential(accessToken);

            // The callback runs on Unity's main thread, which StartCoroutine needs.
            auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(task =>
            {
                if (task.IsCanceled)
                {
                    Debug.LogError("SignInWithCredentialAsync was canceled.");
                    return;
                }
                if (task.IsFaulted)
                {
                    Debug.LogError("SignInWithCredentialAsync encountered an error: " + task.Exception);
                    return;
                }

                Firebase.Auth.FirebaseUser newUser = task.Result;
                Debug.LogErrorFormat("User signed in successfully: {0} ({1})",
                    newUser.DisplayName, newUser.UserId);

                // The uid is stored before InitDatabase starts because InitDatabase builds the
                // record path from it.
                this.uid = newUser.UserId;
                this.isAuthenticated = true;

                StartCoroutine(InitDatabase());
            });
        }
    }    

    /// <summary>
    /// The defaults are built from the current field values under the same names that
    /// OnFetchConfigComplete reads back. If every fetch fails, the fields keep these values.
    /// </summary>
    private void InitConfig(Action onComplete)    
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        defaults.Add("ADS_TIME_LIMIT", ADS_TIME_LIMIT);
        defaults.Add("ADS_LAUNCH_TIME_LIMIT", ADS_LAUNCH_TIME_LIMIT);
        defaults.Add("ADS_PLAY_COUNT_LIMIT", ADS_PLAY_COUNT_LIMIT);
        defaults.Add("SHOW_ADS_ON_FAIL", SHOW_ADS_ON_FAIL);
        defaults.Add("REVIEW_POPUP_LEVEL", REVIEW_POPUP_LEVEL);
        defaults.Add("REVIEW_POPUP_ID", REVIEW_POPUP_ID);
        defaults.Add("REVIEW_POPUP_IOS_NATIVE_LEVEL", REVIEW_POPUP_IOS_NATIVE_LEVEL);
        defaults.Add("REVIEW_POPUP_IOS_NATIVE_ID", REVIEW_POPUP_IOS_NATIVE_ID);
        defaults.Add("REVIEW_POPUP_IOS_NATIVE_WITH_UI", REVIEW_POPUP_IOS_NATIVE_WITH_UI);
        defaults.Add("INHOUSE_DATA", INHOUSE_DATA);
        defaults.Add("INHOUSE_REFRESH_TIME", INHOUSE_REFRESH_TIME);
        defaults.Add("TUTORIAL_ADS_FREE_LEVEL", TUTORIAL_ADS_FREE_LEVEL);

        FirebaseRemoteConfig.SetDefaults(defaults);

        FetchConfig(onComplete);        
    }

    /// <summary>
    /// TimeSpan(0, 10, 0) is a ten-minute cache expiry. Only one callback is kept, so calling again
    /// before the fetch ends replaces the earlier callback.
    /// </summary>
    public void FetchConfig(Action onComplete = null)
    {
        this.onConfigComplete = onComplete;
        FirebaseRemoteConfig.FetchAsync(new TimeSpan(0, 10, 0)).ContinueWith(OnFetchConfigComplete);
    }

    /// <summary>
    /// This runs whatever the outcome. Values are applied only when the last fetch status is
    /// Success. The callback is invoked in every case and then cleared, so it fires at most once
    /// per fetch.
    /// </summary>
    private void OnFetchConfigComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        ConfigInfo info = FirebaseRemoteConfig.Info;
        if (info.LastFetchStatus == LastFetchStatus.Success)
        {
            Debug.Log(string.Format("Remote data loaded and ready (last fetch time {0}).",
           info.FetchTime));

            // Activation makes the fetched values visible to GetValue; until then GetValue returns
            // the older set.
            bool isFetched = FirebaseRemoteConfig.ActivateFetched();

            Debug.Log("Is Fetched " + isFetched);

            // The long is cast to int without checks, so a remote value above int.MaxValue would
            // wrap around.
            ADS_TIME_LIMIT = (int)FirebaseRemoteConfig.GetValue("ADS_TIME_LIMIT").LongValue;
            ADS_LAUNCH_TIME_LIMIT = (int)FirebaseRemoteConfig.GetValue("ADS_LAUNCH_TIME_LIMIT").LongValue;
            ADS_PLAY_COUNT_LIMIT = (int)FirebaseRemoteConfig.GetValue("ADS_PLAY_COUNT_LIMIT").LongValue;
            SHOW_ADS_ON_FAIL = FirebaseRemoteConfig.GetValue("SHOW_ADS_ON_FAIL").BooleanValue;
            REVIEW_POPUP_LEVEL = (int)FirebaseRemoteConfig.GetValue("REVIEW_POPUP_LEVEL").LongValue;
            REVIEW_POPUP_ID = (int)FirebaseRemoteConfig.GetValue("REVIEW_POPUP_ID").LongValue;
            REVIEW_POPUP_IOS_NATIVE_LEVEL = (int)FirebaseRemoteConfig.GetValue("REVIEW_POPUP_IOS_NATIVE_LEVEL").LongValue;
            REVIEW_POPUP_IOS_NATIVE_ID = (int)FirebaseRemoteConfig.GetValue("REVIEW_POPUP_IOS_NATIVE_ID").LongValue;
            REVIEW_POPUP_IOS_NATIVE_WITH_UI = FirebaseRemoteConfig.GetValue("REVIEW_POPUP_IOS_NATIVE_WITH_UI").BooleanValue;
            INHOUSE_REFRESH_TIME = (int)FirebaseRemoteConfig.GetValue("INHOUSE_REFRESH_TIME").LongValue;
            INHOUSE_DATA = FirebaseRemoteConfig.GetValue("INHOUSE_DATA").StringValue;
            TUTORIAL_ADS_FREE_LEVEL = (int)FirebaseRemoteConfig.GetValue("TUTORIAL_ADS_FREE_LEVEL").LongValue;
        }

        if (onConfigComplete != null)
        {
            onConfigComplete();
        }
        onConfigComplete = null;
    }

    /// <summary>
    /// Runs at most once after it succeeds. If the read faults, the flag stays false and the Set
    /// methods keep skipping their writes.
    /// </summary>
    private IEnumerator InitDatabase()
    {
        if (!isDatabaseInit)
        {
            Indicator.Instance.Show(true);

            // The local user is initialised before the read. Whatever this leaves in GameData.user
            // is written as the new record when the node is empty.
            DG.DGSingleton<GameData>.Instance.user.Init();

            dataUser = FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(uid).Reference;
            // The handler is attached before the first read, so remote changes made during loading
            // are still applied.
            dataUser.ValueChanged += HandleUserValueChanged;

            var readTask = dataUser.GetValueAsync();

            yield return WaitTask(readTask);

            if (readTask.IsFaulted)
            {
                Indicator.Instance.Hide();
                yield break;
            }

            // A null value means no node exists at users/uid yet.
            if (readTask.IsCompleted && readTask.Result.Value != null)
            {
                // Replaces the GameData user with a new object built from the stored JSON, rather
                // than updating the existing one.
                DG.DGSingleton<GameData>.Instance.user = JsonUtility.FromJson<User>(readTask.Result.GetRawJsonValue());

                DG.DGSingleton<GameData>.Instance.user.Flush();
            }
            else
            {
                var newUserTask = dataUser.SetRawJsonValueAsync(JsonUtility.ToJson(DG.DGSingleton<GameData>.Instance.user));

                yield return WaitTask(newUserTask);

                Debug.LogError(newUserTask.IsCompleted);
            }

            isDatabaseInit = true;
            Indicator.Instance.Hide();
        }
    }

    /// <summary>
    /// Writes one child of the user record and logs the result. Before InitDatabase completes, the
    /// call does nothing and the value is not queued. SetGemCount, SetHammerCount and
    /// SetRefreshCount follow the same pattern with their own keys.
    /// </summary>
    public void SetLevel(int level)
    {
        if (isDatabaseInit)
        {
            dataUser.Child(Define.LEVEL).SetValueAsync(level).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UnityEngine.Debug.LogError(t.Exception);
                }
                else if (t.IsCompleted)
                {
                    UnityEngine.Debug.Log("User Level Saved!");
                }
            });
        }
    }

    public void SetGemCount(int count)
    {
        if (isDatabaseInit)
        {
            dataUser.Child(Define.GEM_COUNT).SetValueAsync(count).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UnityEngine.Debug.LogError(t.Exception);
                }
                else if (t.IsCompleted)
                {
                    UnityEngine.Debug.Log("Gem Count Saved");
                }
            });
        }
    }

    public void SetHammerCount(int count)
    {
        if (isDatabaseInit)
        {
            dataUser.Child(Define.HAMMER_COUNT).SetValueAsync(count).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UnityEngine.Debug.LogError(t.Exception);
                }
                else if (t.IsCompleted)
                {
                    UnityEngine.Debug.Log("Hammer Count Saved");
                }
            });
        }
    }

    public void SetRefreshCount(int count)
    {
        if (isDatabaseInit)
        {
            dataUser.Child(Define.REFRESH_COUNT).SetValueAsync(count).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UnityEngine.Debug.LogError(t.Exception);
                }
                else if (t.IsCompleted)
                {
                    UnityEngine.Debug.Log("Refresh Count Saved");
                }
            });
        }
    }

    /// <summary>
    /// FromJsonOverwrite updates only the fields present in the snapshot and leaves the others on
    /// GameData.user as they were. Text is refreshed only on the ClassicGame and Door screens;
    /// other screens pick up the values later.
    /// </summary>
    void HandleUserValueChanged(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            UnityEngine.Debug.LogError(args.DatabaseError.Message);
            return;
        }

        JsonUtility.FromJsonOverwrite(args.Snapshot.GetRawJsonValue(), DG.DGSingleton<GameData>.Instance.user);
        DG.DGSingleton<GameData>.Instance.user.Flush();

        if (DG.DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            GameScene.Instance.RefreshText();
        }
        else if (DG.DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Door)
        {
            MainScene.Instance.RefreshText();
        }
    }
}
