/*
 * Popup selling the ads bundle. Awake fills the price labels from the store, and Start runs a
 * countdown that updates about once a second. On purchase it turns ads off and grants items. A
 * price label keeps its prefab text when the store returns null or empty. OnClickBuy shows the
 * busy indicator and passes OnPurchasePerformed to the store. That callback hides the indicator
 * again and grants the reward only when the server reply names this bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AdsBundlePopup : DGPopup
{
    public Text txtOriginPrice;
    public Text txtPrice;
    public Text txtTime;

    private void Awake()
    {
        string priceStr = "";

        priceStr = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_ADS_BUNDLE);
        if (!string.IsNullOrEmpty(priceStr))
        {
            txtPrice.text = priceStr;
        }

        priceStr = "";
        // The price of a second product is shown as the crossed-out original price.
        priceStr = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_15);
        if (!string.IsNullOrEmpty(priceStr))
        {
            txtOriginPrice.text = priceStr;
        }
    }

    public override void Start()
    {
        base.Start();
        StartTimer();
    }

    private void StartTimer()
    {
        StartCoroutine(coStartTimer());
    }

    private IEnumerator coStartTimer()
    {
        // Remaining time is the launch time plus 90 minutes minus now, so 20 minutes after launch
        // it shows 1h 10m 00s. Hours is only the hours part of the span, so whole days would not
        // appear.
        var time = DGSingleton<GameData>.Instance.launchTime.AddHours(1.5).Subtract(System.DateTime.UtcNow);
        txtTime.text = string.Format("{0}h {1:00}m {2:00}s", time.Hours, time.Minutes, time.Seconds);

        yield return new WaitForSeconds(1f);
        // Each pass starts a new coroutine for the next tick instead of looping, so the label
        // keeps updating while the popup's object stays active.
        StartCoroutine(coStartTimer());
    }

    public void OnClickBuy()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_ADS_BUNDLE, OnPurchasePerformed);

        if (GoogleAnalyticsV4.getInstance() != null)
        {
            GoogleAnalyticsV4.getInstance().LogEvent("AdsBundle", "ClickBuy", DGSingleton<GameData>.Instance.stage.ToString(), 1);
        }
    }

    private void OnPurchasePerformed(bool isSuccess, WWW response)
    {
        // The indicator is hidden before any check, so a failed or rejected purchase still
        // releases it.
        DGSingleton<Indicator>.Instance.Hide();
        if (isSuccess)
        {
            if (response != null)
            {
                JSONObject json = new JSONObject(response.text);
                // A status of 0 inside result_packet marks the purchase as accepted; any other
                // value skips both the reward and the sound.
                if (json != null && json.HasField("result_packet") && json["result_packet"]["status"].n == 0)
                {
                    if (json.HasField("product_id") && json["product_id"].IsString)
                    {
                        string productId = json["product_id"].str;
                        // The reward applies only to this bundle's id, but the shop sound below
                        // plays for any product id that is a string.
                        if (productId.CompareTo(Define.IAP_ADS_BUNDLE) == 0)
                        {
                            DGSingleton<GameData>.Instance.IsAdsFree = true;
                            DGSingleton<GameData>.Instance.user.GemCount += 60;
                            DGSingleton<GameData>.Instance.user.HammerCount += 9;
                            DGSingleton<GameData>.Instance.user.RefreshCount += 9;
                            if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Door)
                            {
                                MainScene.Instance.RefreshText(true);
                                // The earn-items popup is spawned only on the Door screen; on
                                // other screens the reward is still credited but not shown.
                                var popupEarnItem = Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, transform.parent);
                                popupEarnItem.Show(60, 9, 9);
                            }
                        }

                        DGSingleton<SFXManager>.Instance.PlayEffect("Shop");
                    }
                }
            }
            else
            {
                Debug.LogError("Purchase response is null");
            }
        }
    }

    public override void OnBackButtonPressed()
    {
        Close();
    }
}
