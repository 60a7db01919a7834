/*
 * A shop popup that shows localized prices and chooses which bundle offers are visible. It starts
 * purchases and restores through StoreManager and grants items from the JSON response of the
 * purchase. Awake hides the ad-free offer and restore button once ad-free is owned, hides restore
 * on Android, and fills each price text only when the store returns a non-empty string. It then
 * shows just the first bundle tier the player has not bought, read from per-product PlayerPrefs
 * counters that the purchase callback increments. Each buy button shows the Indicator and passes
 * OnPurchasePerformed, which hides it, checks result_packet.status, adds the product's gems,
 * hammers and refreshes to the user and then closes. Close and the back button do nothing while
 * the Indicator is active, so the popup stays open until a store callback hides it.
 */
using Fabric.Answers;
using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상점 팝업
/// </summary>
public class ShopPopup : DGPopup
{
    #region Inspector
    /// <summary>
    /// Played with the close clip by OnBackButtonPressed instead of calling Close directly.
    /// </summary>
    public Animator anim;                   // 에니메이터

    /// <summary>
    /// 번들 구매
    /// </summary>
    public GameObject btnRestore;           // 복원 버튼
    /// <summary>
    /// Awake activates at most one of these six bundle objects; OnClickMore reveals every tier not
    /// yet bought, and a purchase hides the bought tier.
    /// </summary>
    public GameObject objBundle1;           // 묶음 상품1
    public GameObject objBundle7;           // 묶음 상품2
    public GameObject objBundle15;          // 묶음 상품3
    public GameObject objBundle30;          // 묶음 상품4
    public GameObject objBundle50;          // 묶음 상품5
    public GameObject objBundle100;         // 묶음 상품6
    /// <summary>
    /// Hidden once IsAdsFree is set, whether in Awake, after a purchase or after a restore.
    /// </summary>
    public GameObject objAdsFree;           // Ads Free 상품

    /// <summary>
    /// 젬 구매
    /// </summary>
    public GameObject objGem80;             // 젬 상품5
    /// <summary>
    /// Hidden in Awake for players without ad-free and revealed again by OnClickMore.
    /// </summary>
    public GameObject objGem50;             // 젬 상품4
    public GameObject objGem20;             // 젬 상품3
    public GameObject objGem10;             // 젬 상품2
    public GameObject objGem5;              // 젬 상품1
    public GameObject objGem1;              // 젬 상품1
    /// <summary>
    /// Hidden after OnClickMore, since everything it reveals is then already visible.
    /// </summary>
    public GameObject objMore;              // 더보기 버튼

    /// <summary>
    /// 가격 표시 문자열
    /// </summary>
    public Text txtPriceBundle1;
    /// <summary>
    /// Each price text keeps its prefab text when the store returns null or an empty price.
    /// </summary>
    public Text txtPriceBundle7;
    public Text txtPriceBundle15;
    public Text txtPriceBundle30;
    public Text txtPriceBundle50;
    public Text txtPriceBundle100;
    public Text txtPriceAdsFree;
    public Text txtPriceGem80;
    public Text txtPriceGem50;
    public Text txtPriceGem20;
    public Text txtPriceGem10;
    public Text txtPriceGem5;
    public Text txtPriceGem1;
    #endregion

    #region Private Method
    /// <summary>
    /// 초기화
    /// </summary>
    void Awake()
    {
        // Owning ad-free removes both the ad-free offer and the restore button, since restore in
        // this popup only grants ad-free.
        if (DGSingleton<GameData>.Instance.IsAdsFree)
        {
            //AdsFree 구매 상태
            objAdsFree.SetActive(false);
            btnRestore.SetActive(false);
        }
        else
        {
            // On Android the restore button is hidden even without ad-free; other platforms keep
            // it.
            if (Application.platform == RuntimePlatform.Android)
            {
                //안드로이드는 restore 하지 않음.
                btnRestore.SetActive(false);
            }
            // This branch hides objGem50 only for players without ad-free; ad-free owners see it
            // at once.
            objGem50.SetActive(false);
        }

        // The same local is reused for every product's lookup in turn.
        string price = string.Empty;         // 가격 문자열

        //Gem 1 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_1);
        // Each price lookup only overwrites its text when it returns something, so a failed lookup
        // shows the prefab default.
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem1.text = price;
        }

        //Gem 5 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_5);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem5.text = price;
        }

        //Gem 10 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_10);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem10.text = price;
        }

        //Gem 20 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_20);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem20.text = price;
        }

        //Gem 50 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_50);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem50.text = price;
        }

        //Gem 80 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Gem_80);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceGem80.text = price;
        }

        //Bundle 1 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_1);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle1.text = price;
        }

        //Bundle 7 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_7);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle7.text = price;
        }

        //Bundle 15 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_15);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle15.text = price;
        }

        //Bundle 30 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_30);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle30.text = price;
        }

        //Bundle 50 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_50);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle50.text = price;
        }

        //Bundle 100 Pack
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_Bundle_100);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceBundle100.text = price;
        }

        //AdsFree
        price = DGSingleton<StoreManager>.Instance.GetLocalizedPrice(Define.IAP_ADS_FREE);
        if (string.IsNullOrEmpty(price) == false)
        {
            txtPriceAdsFree.text = price;
        }

        // Tiers are checked in order and only the first unbought one is shown. Example: Bundle_1
        // counter is 1 and Bundle_7 counter is 0, so only objBundle7 is activated. The counters
        // are keyed by product id, the same key written after a purchase.
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_1, 0) == 0)
        {
            objBundle1.SetActive(true);     //1-times starter
        }
        else if (PlayerPrefs.GetInt(Define.IAP_Bundle_7, 0) == 0)
        {
            objBundle7.SetActive(true);     //7-times starter
        }
        else if (PlayerPrefs.GetInt(Define.IAP_Bundle_15, 0) == 0)
        {
            objBundle15.SetActive(true);    //15-times starter
        }
        else if (PlayerPrefs.GetInt(Define.IAP_Bundle_30, 0) == 0)
        {
            objBundle30.SetActive(true);    //30-times starter
        }
        else if (PlayerPrefs.GetInt(Define.IAP_Bundle_50, 0) == 0)
        {
            objBundle50.SetActive(true);    //50-times starter
        }
        else
        {
            // Bundle_100 has no counter check and is shown whenever all five lower tiers have been
            // bought at least once.
            objBundle100.SetActive(true);   //100-times starter
        }
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (GoogleAnalyticsV4.getInstance() != null)
        {
            // Opening the shop is logged to Google Analytics with the current stage as the label,
            // only when an instance exists.
            GoogleAnalyticsV4.getInstance().LogEvent("Shop", "ShowPopup", DGSingleton<GameData>.Instance.stage.ToString(), 1);
        }
    }

    /// <summary>
    /// 팝업 닫기
    /// </summary>
    public override void Close() 
    {
        // While the Indicator is up a store request is pending, so closing is ignored until its
        // callback hides the Indicator.
        if (DGSingleton<Indicator>.Instance.IsActive())
            return;

        base.Close();
    }
    #endregion

    #region Event Handler
    /// <summary>
    /// 더보기 버튼 클릭
    /// </summary>
    public void OnClickMore()
    {
        // Unlike Awake's else-if chain these checks are independent, so every unbought tier shows
        // together.
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_1, 0) == 0)
        {
            objBundle1.SetActive(true);     //1-times starter
        }
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_7, 0) == 0)
        {
            objBundle7.SetActive(true);     //7-times starter
        }
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_15, 0) == 0)
        {
            objBundle15.SetActive(true);    //15-times starter
        }
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_30, 0) == 0)
        {
            objBundle30.SetActive(true);    //30-times starter
        }        
        if (PlayerPrefs.GetInt(Define.IAP_Bundle_50, 0) == 0)
        {
            objBundle50.SetActive(true);    //50-times starter
        }
        // Bundle_100 and objGem50 are shown regardless of counters or ad-free status.
        objBundle100.SetActive(true);       //100-times starter
        objGem50.SetActive(true);           //1000 Gem
        
        objMore.SetActive(false);
    }

    /// <summary>
    /// [구매]젬1 버튼 클릭
    /// </summary>
    public void OnClickGem1()
    {
        // Showing the Indicator first blocks Close and the back button until OnPurchasePerformed
        // hides it; each buy button below follows the same pattern with its own product id.
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_1, OnPurchasePerformed);
    }
    /// <summary>
    /// [구매]젬5 버튼 클릭
    /// </summary>
    public void OnClickGem5()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_5, OnPurchasePerformed);
    }
    /// <summary>
    /// [구매]젬10 버튼 클릭
    /// </summary>
    public void OnClickGem10()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_10, OnPurchasePerformed);
    }
    /// <summary>
    /// [구매]젬20 버튼 클릭
    /// </summary>
    public void OnClickGem20()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_20, OnPurchasePerformed);
    }
    /// <summary>
    /// [구매]젬50 버튼 클릭
    /// </summary>
    public void OnClickGem50()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_50, OnPurchasePerformed);
    }
    /// <summary>
    /// [구매]젬80 버튼 클릭
    /// </summary>
    public void OnClickGem80()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Gem_80, OnPurchasePerformed);
    }


    /// <summary>
    /// [구매]번들1 버튼 클릭
    /// </summary>
    public void OnClickBundle1()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_1, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]번들7 버튼 클릭
    /// </summary>
    public void OnClickBundle7()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_7, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]번들15 버튼 클릭
    /// </summary>
    public void OnClickBundle15()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_15, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]번들30 버튼 클릭
    /// </summary>
    public void OnClickBundle30()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_30, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]번들50 버튼 클릭
    /// </summary>
    public void OnClickBundle50()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_50, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]번들100 버튼 클릭
    /// </summary>
    public void OnClickBundle100()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_Bundle_100, OnPurchasePerformed);
    }

    /// <summary>
    /// [구매]에즈 버튼 클릭
    /// </summary>
    public void OnClickAdsFree()
    {
        DGSingleton<Indicator>.Instance.Show();
        DGSingleton<StoreManager>.Instance.PerformIAP(Define.IAP_ADS_FREE, OnPurchasePerformed);
    }

    /// <summary>
    /// [복원하기] 버튼 클릭
    /// </summary>
    public void OnClickRestore()
    {
        DGSingleton<Indicator>.Instance.Show();
        // Restore results go to OnPurchaseRestored, which handles only the ad-free products.
        DGSingleton<StoreManager>.Instance.RestoreIAP(OnPurchaseRestored);
    }

    /// <summary>
    /// [구매복원] 결과 콜백
    /// </summary>
    /// <param name="isSuccess">성공여부</param>
    /// <param name="response">응답문자열</param>
    private void OnPurchaseRestored(bool isSuccess, WWW response)
    {
        // The Indicator is hidden before any checks, so failed or malformed responses also unblock
        // the popup.
        DGSingleton<Indicator>.Instance.Hide();

        // Only a success flag with a response is parsed; a status of 0 inside result_packet marks
        // success, and product_id must be a string.
        if (isSuccess && response != null)
        {
            var jsondata = new JSONObject(response.text);
            if (jsondata != null)
            {
                //성공여부 검사
                if (jsondata.HasField("result_packet") && jsondata["result_packet"]["status"].n == 0)
                {
                    //상품정보 추출
                    if (jsondata.HasField("product_id") && jsondata["product_id"].IsString)
                    {
                        DGSingleton<SFXManager>.Instance.PlayEffect("Shop");

                        string productId = jsondata["product_id"].str;

                        //광고 제거
                        if (productId.CompareTo(Define.IAP_ADS_BUNDLE) == 0 || productId.CompareTo(Define.IAP_ADS_FREE) == 0)
                        {
                            // Either IAP_ADS_BUNDLE or IAP_ADS_FREE restores ad-free; any other
                            // restored product id plays the sound but grants nothing.
                            DGSingleton<GameData>.Instance.IsAdsFree = true;
                            objAdsFree.SetActive(false);
                            btnRestore.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// [구매] 결과 템플릿 메서드
    /// </summary>
    /// <param name="isSuccess">성공여부</param>
    /// <param name="response">응답문자열</param>
    private void OnPurchasePerformed(bool isSuccess, WWW response)
    {
        // Hiding first means every outcome, including failure, unblocks Close; the Close call at
        // the end depends on this.
        DGSingleton<Indicator>.Instance.Hide();

        if (isSuccess)
        {
            if (response != null)
            {
                // The response body is JSON carrying result_packet.status and product_id, checked
                // the same way as in restore.
                var jsondata = new JSONObject(response.text);
                if (jsondata != null)
                {
                    //성공여부 검사
                    if (jsondata.HasField("result_packet") && jsondata["result_packet"]["status"].n == 0)
                    {
                        //상품정보 추출
                        if (jsondata.HasField("product_id") && jsondata["product_id"].IsString)
                        {
                            DGSingleton<SFXManager>.Instance.PlayEffect("Shop");

                            string productId = jsondata["product_id"].str;

                            // Totals start at zero and only the matching product branch fills
                            // them, so an unknown product id grants nothing but still bumps its
                            // counter.
                            int gemCount = 0;
                            int hammerCount = 0;
                            int refreshCount = 0;

                            // Gem packs grant gems only; bundles grant gems plus equal hammers and
                            // refreshes and hide their own offer. Example: Bundle_15 gives 1300
                            // gems, 5 hammers and 5 refreshes.
                            if (productId.CompareTo(Define.IAP_Gem_1) == 0)
                            {
                                gemCount += 100;
                            }
                            else if (productId.CompareTo(Define.IAP_Gem_5) == 0)
                            {
                                gemCount += 500;
                            }
                            else if (productId.CompareTo(Define.IAP_Gem_10) == 0)
                            {
                                gemCount += 1100;
                            }
                            else if (productId.CompareTo(Define.IAP_Gem_20) == 0)
                            {
                                gemCount += 2300;
                            }
                            else if (productId.CompareTo(Define.IAP_Gem_50) == 0)
                            {
                                gemCount += 6000;
                            }
                            else if (productId.CompareTo(Define.IAP_Gem_80) == 0)
                            {
                                gemCount += 10000;
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_1) == 0)
                            {
                                gemCount += 100;
                                hammerCount += 1;
                                refreshCount += 1;
                                objBundle1.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_7) == 0)
                            {
                                gemCount += 500;
                                hammerCount += 3;
                                refreshCount += 3;
                                objBundle7.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_15) == 0)
                            {
                                gemCount += 1300;
                                hammerCount += 5;
                                refreshCount += 5;
                                objBundle15.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_30) == 0)
                            {
                                gemCount += 3000;
                                hammerCount += 8;
                                refreshCount += 8;
                                objBundle30.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_50) == 0)
                            {
                                gemCount += 5000;
                                hammerCount += 15;
                                refreshCount += 15;
                                objBundle50.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_Bundle_100) == 0)
                            {
                                gemCount += 10000;
                                hammerCount += 40;
                                refreshCount += 40;
                                objBundle100.SetActive(false);
                            }
                            else if (productId.CompareTo(Define.IAP_ADS_FREE) == 0)
                            {
                                //광고 제거
                                DGSingleton<GameData>.Instance.IsAdsFree = true;
                                // Ad-free grants no items, so all three totals stay 0 for this
                                // product.
                                objAdsFree.SetActive(false);
                                btnRestore.SetActive(false);
                            }

                            // Totals are added to the user's counts, so buying a product again
                            // stacks.
                            DGSingleton<GameData>.Instance.user.GemCount += gemCount;
                            DGSingleton<GameData>.Instance.user.HammerCount += hammerCount;
                            DGSingleton<GameData>.Instance.user.RefreshCount += refreshCount;

                            // Increments the per-product purchase count. Example: after the first
                            // Bundle_1 purchase its counter becomes 1, so the next Awake shows
                            // Bundle_7 instead.
                            PlayerPrefs.SetInt(productId, PlayerPrefs.GetInt(productId, 0) + 1);

                            // In ClassicGame the reward popup is shown even when all totals are 0;
                            // on the Door screen only when something was granted.
                            if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
                            {
                                GameScene.Instance.RefreshText(true, 1.0f);
                                // The reward popup is created under this popup's parent rather
                                // than under this popup, which closes right after.
                                EarnItemPopup popEarnItem = DGPopup.Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, transform.parent);
                                popEarnItem.Show(gemCount, hammerCount, refreshCount);
                            }
                            else if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Door && (gemCount+hammerCount+refreshCount) > 0)
                            {
                                MainScene.Instance.RefreshText(true, 1.0f);
                                EarnItemPopup popEarnItem = DGPopup.Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, transform.parent);
                                popEarnItem.Show(gemCount, hammerCount, refreshCount);
                            }

                            if (GoogleAnalyticsV4.getInstance() != null)
                            {
                                GoogleAnalyticsV4.getInstance().LogEvent("Shop", "Purchased "+productId, DGSingleton<GameData>.Instance.stage.ToString(), 1);
                            }

                            DGSingleton<SFXManager>.Instance.PlayEffect("Shop");
                            // Close passes its Indicator check here because the Indicator was
                            // hidden at the start of this callback.
                            Close();
                        }
                    }
                }
            }
            else
            {
                // A success flag with a null response is logged and grants nothing.
                Debug.LogError("Purchase response is null");
            }
        }
    }

    /// <summary>
    /// 백버튼 대응
    /// </summary>
    public override void OnBackButtonPressed()
    {
        // Back is ignored while a store request is pending, the same rule Close keeps.
        if (DGSingleton<Indicator>.Instance.IsActive())
            return;

        anim.Play("HEXA - Popup Close2");
    }
    #endregion
}
