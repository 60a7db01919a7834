/*
 * Popup selling the ad-free product. Awake shows the store's localized price, and OnClickBuy
 * starts the purchase behind the busy indicator. The callback hides the indicator first, then sets
 * the ad-free flag only when the reply has status 0 and names this product.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AdsPromoPopup : DGPopup
{
    public Text txtPrice;

    private void Awake()
    {
        string priceStr = "";
        priceStr = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_ADS_FREE);
        if (!string.IsNullOrEmpty(priceStr))
        {
            txtPrice.text = priceStr;
        }
    }

    public override void Start()
    {
        base.Start();
    }

    public void OnClickBuy()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_ADS_FREE, OnPurchasePerformed);

        if (GoogleAnalyticsV4.getInstance() != null)
        {
            GoogleAnalyticsV4.getInstance().LogEvent("AdsFree", "ClickBuy", DGSingleton<GameData>.Instance.stage.ToString(), 1);
        }
    }

    private void OnPurchasePerformed(bool isSuccess, WWW response)
    {
        DGSingleton<Indicator>.Instance.Hide();
        if (isSuccess)
        {
            if (response != null)
            {
                JSONObject json = new JSONObject(response.text);
                // A status of 0 inside result_packet means the server accepted the purchase;
                // anything else does nothing beyond hiding the indicator.
                if (json != null && json.HasField("result_packet") && json["result_packet"]["status"].n == 0)
                {
                    if (json.HasField("product_id") && json["product_id"].IsString)
                    {
                        string productId = json["product_id"].str;
                        // Only the ad-free product id sets the flag, while the shop sound plays
                        // for any product id that is a string.
                        if (productId.CompareTo(Define.IAP_ADS_FREE) == 0)
                        {
                            DGSingleton<GameData>.Instance.IsAdsFree = true;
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
