/*
 * Rotates promotional banners using the list and interval supplied by FirebaseManager's remote
 * settings. OnEnable parses the JSON into banners once and shows the first one. A one-second
 * coroutine then counts ticks and moves to the next banner after the interval. Each banner image
 * comes from a local resource when one exists, otherwise from PromoUrl plus the banner name.
 * Clicking opens the current banner's clickUrl and logs an analytics event.
 */
using DG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InHouse : MonoBehaviour 
{
    public DGPicture imgBanner;

    /// <summary>
    /// These are seconds between banner changes, counted by _bannerTimer.
    /// </summary>
    public int refreshTime = 0;
    public string clickUrl = string.Empty;
	
    public List<InHouseData> banners = new List<InHouseData>();

    bool isInitialized = false;

    int timer = 0;

    /// <summary>
    /// Starts at -1 so that the first ChangeBanner moves to entry 0.
    /// </summary>
    int index = -1;

    void OnEnable()
    {
        // The values are read from FirebaseManager at enable time. Initialize ignores them after
        // its first run, so later config changes do not reach an already-initialised banner.
        Initialize(DG.DGSingleton<FirebaseManager>.Instance.INHOUSE_REFRESH_TIME, DG.DGSingleton<FirebaseManager>.Instance.INHOUSE_DATA);
        StartCoroutine("_bannerTimer");
    }

    void OnDisable()
    {
        StopCoroutine("_bannerTimer");
    }

    /// <summary>
    /// Each element of the JSON array is converted back to text and parsed into InHouseData, so
    /// entries need name and clickUrl fields.
    /// </summary>
    public void Initialize(int refreshTime, string bannerData)
    {
        if (!isInitialized)
        {
            this.refreshTime = refreshTime;

            banners.Clear();

            JSONObject bannerJson = new JSONObject(bannerData);

            for (int i = 0; i < bannerJson.Count; i++)
            {
                InHouseData data = JsonUtility.FromJson<InHouseData>(bannerJson[i].ToString());
                banners.Add(data);
            }

            isInitialized = true;

            ChangeBanner();

            Debug.Log("InHouse Initialized");
        }
    }

    /// <summary>
    /// Each run ticks once, waits a second and starts a fresh run of itself. Starting it by name
    /// lets OnDisable stop it by the same name.
    /// </summary>
    IEnumerator _bannerTimer()
    {
        if (isInitialized)
        {
            timer++;

            // The counter must exceed refreshTime. With 30, the change happens on the 31st tick,
            // about every 31 seconds after the first change.
            if (timer > refreshTime)
            {
                ChangeBanner();
            }            
        }

        yield return new WaitForSeconds(1.0f);

        StartCoroutine("_bannerTimer");
    }

    /// <summary>
    /// The timer resets even when the list is empty; in that case clickUrl keeps its previous
    /// value.
    /// </summary>
    void ChangeBanner()
    {
        timer = 0;
        if (banners.Count == 0)
        {
            return;
        }
        // The index wraps to 0 after the last entry. With 9 banners it runs 0 to 8, then back to
        // 0.
        index++;

        if (index >= banners.Count)
        {
            index = 0;
        }

        clickUrl = banners[index].clickUrl;

        // A sprite in Resources under PromoBanners takes priority; the remote image is used only
        // when none is found.
        Sprite spBanner = Resources.Load<Sprite>(string.Format("PromoBanners/{0}", banners[index].name));

        if(spBanner != null)
        {
            imgBanner.SetPictureWithSprite(ImageType.UIImage, spBanner);
        }
        else
        {
            imgBanner.SetPicture(ImageType.UIImage, string.Format("{0}{1}", Define.PromoUrl, banners[index].name));
        }
       
    }

    /// <summary>
    /// The event records the click address as its label and the current stage as its value text.
    /// </summary>
    public void OnClick()
    {
        Application.OpenURL(clickUrl);

        if(GoogleAnalyticsV4.getInstance() != null)
        {
            GoogleAnalyticsV4.getInstance().LogEvent("InHouseBanner", clickUrl, DG.DGSingleton<GameData>.Instance.stage.ToString(), 1);
        }
    }
}
