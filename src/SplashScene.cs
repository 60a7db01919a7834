/*
 * Runs the splash screen's one-time startup before the main scene loads. The coroutine caps the
 * frame rate on mobile and turns off multi-touch. On Android it lowers a tall screen to 1280
 * pixels high. It then counts the launch, registers the store products, logs the screen and starts
 * Facebook and Firebase. Finally it waits 1.5 seconds and loads the main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScene : MonoBehaviour
{
    public AudioSource audioIxrera;

    private void Awake()
    {
        // Stored volume runs 0 to 100, so 80 becomes 0.8 on the AudioSource.
        audioIxrera.volume = DGSingleton<GameData>.Instance.SoundFxVolumn * 0.01f;
    }

	// Use this for initialization
	IEnumerator Start()
    {
		// Configure the app's frame rate.
		if (Application.isMobilePlatform)
		{
			Application.targetFrameRate = 60;
		}

		// The Unity Multi-Touch Input API emulates a single touch
		// with mouse input. To disable this feature and keep only
		// true touch handling, keep the following line of code.
		Input.multiTouchEnabled = false;

        if (Application.platform == RuntimePlatform.Android)
        {
            Resolution resolution = Screen.currentResolution;
            // Only screens taller than 1280 are scaled, keeping aspect: 1440x2560 gives ratio 0.5,
            // so 720x1280 fullscreen.
            if (resolution.height > 1280)
            {
                float targetHeight = 1280f;
                float ratio = targetHeight / Screen.currentResolution.height;
                float width = Screen.currentResolution.width * ratio;
                float height = Screen.currentResolution.height * ratio;
                Screen.SetResolution((int)width, (int)height, true);
            }
        }

        int launchCount = PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT, 0);
        // The stored count goes up by one on every launch, starting from 0 on first run.
        PlayerPrefs.SetInt(Define.KEY_LAUNCH_COUNT, launchCount + 1);

		// IAP
		DGSingleton<StoreManager>.Instance.SetupIap(Define.GooglePubkey, new System.Collections.Generic.List<string>{
			Define.IAP_Gem_1,
			Define.IAP_Gem_5,
			Define.IAP_Gem_10,
			Define.IAP_Gem_20,
			Define.IAP_Gem_50,
			Define.IAP_Gem_80,
            Define.IAP_Bundle_1,
            Define.IAP_Bundle_7,
            Define.IAP_Bundle_15,
            Define.IAP_Bundle_30,
            Define.IAP_Bundle_50,
            Define.IAP_Bundle_100
		}, new System.Collections.Generic.List<string>{
			Define.IAP_ADS_FREE,
			Define.IAP_ADS_BUNDLE
		});

		if (GoogleAnalyticsV4.getInstance() != null) {
			GoogleAnalyticsV4.getInstance().LogScreen("Splash");
		}

		// ActivateApp runs inside the callback, so it waits until the SDK has finished
		// initialising.
		Facebook.Unity.FB.Init(delegate ()
		{
			Facebook.Unity.FB.ActivateApp();
		});

		DGSingleton<FirebaseManager>.Instance.Init();

        // The scene switch waits for this delay, and the loader call is not awaited.
        yield return new WaitForSeconds(1.5f);

        SceneManager.LoadSceneAsync(Define.SCENE_MAIN);
    }
}
