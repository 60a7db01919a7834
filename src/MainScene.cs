using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

#if UNITY_IOS
using UnityEngine.SocialPlatforms.GameCenter;
#endif

public class MainScene : MonoBehaviour
{
	private static MainScene _instance;
	public static MainScene Instance { get { return _instance; } }

	[Header("Animation")]
	public Animator animDoor;

	[Header("UI")]
	public RectTransform uiParent;
	public RectTransform uiPopup;
	public GameObject uiDoor;
	public Text txtGemCount;
	public Button btnStart;
	public GameObject btnAllClear;
	public GameObject btnShop;
    public Image imgGameCenter;
    public Button btnGift;
    public Text txtGiftLevel;
    public GameObject giftNotYet;
    public GameObject giftReady;
    public GameObject giftParticle;
	public Text txtLevel;
	public Text txtLevelProgress;
	public Image imgLevelProgress;
	public RectTransform guideArrow;
	public GameObject objInhouseGem;
	public GameObject objLikeGem;

    private void Awake()
    {
        _instance = this;
        imgGameCenter.sprite = DGSingleton<SpritePool>.Instance.spGameGoogle;

        if (DGSingleton<GameData>.Instance.currentScreen != GameData.GameScreen.Door)
        {
            animDoor.Play(Define.ANIM_DOOR_CLOSE);
        }

		DGSingleton<StoreManager>.Instance.SetupIap(Define.GooglePubkey, new List<string>{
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
		}, new List<string>{
			Define.IAP_ADS_FREE,
			Define.IAP_ADS_BUNDLE
		});
        
        DGSingleton<GameData>.Instance.currentScreen = GameData.GameScreen.Door;

		if (GoogleAnalyticsV4.getInstance() != null) {
			GoogleAnalyticsV4.getInstance().LogScreen("Game");
		}
    }
        
	// Use this for initialization
    void Start()
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
			DGSingleton<FirebaseManager>.Instance.AuthWithFacebook(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
        }
        RefreshText(false, 0);

        if (DGSingleton<GameData>.Instance.user.Level > Define.STAGE_MAX)
        {
            btnStart.gameObject.SetActive(false);
            guideArrow.gameObject.SetActive(false);
            btnAllClear.SetActive(true);
            txtGiftLevel.text = String.Format("Reach\n<size=22>Level <color=yellow>{0}</color></size>", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10);
        }
        else
        {
            if (DGSingleton<GameData>.Instance.user.Level >= 10 && DGSingleton<GameData>.Instance.user.Level >= DGSingleton<GameData>.Instance.user.Level / 10 * 10 && PlayerPrefs.GetInt(String.Format("GIFT_{0}_COLLECTED", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10), 0) == 0)
            {
                if (DGSingleton<GameData>.Instance.isLevelUp)
                {
                    btnStart.interactable = false;
                    btnGift.interactable = false;
                    giftReady.SetActive(false);
                    giftNotYet.SetActive(true);
                    DOVirtual.DelayedCall(1.5f, () => 
                    {
                        btnStart.interactable = true;
                        btnGift.interactable = true;
                        giftReady.SetActive(true);
                        giftNotYet.SetActive(false);
                        giftParticle.SetActive(true);
                        DGSingleton<SFXManager>.Instance.PlayEffect("Chest_Particle");
                    });
                }
                else
                {
                    giftReady.SetActive(true);
                    giftNotYet.SetActive(false);
                }

                guideArrow.anchoredPosition = new Vector2(0f, 552f);
            }
            else
            {
                txtGiftLevel.text = String.Format("Reach\n<size=22>Level <color=yellow>{0}</color></size>", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10);
                giftReady.SetActive(false);
                giftNotYet.SetActive(true);

                guideArrow.anchoredPosition = new Vector2(0f, 176f);
            }
        }

		float progress = (DGSingleton<GameData>.Instance.user.Level - 1) / (float)Define.STAGE_MAX;

		if (DGSingleton<GameData>.Instance.isLevelUp)
		{
			txtLevel.text = String.Format("{0}", DGSingleton<GameData>.Instance.user.Level - 1);
			Sequence sLevel = DOTween.Sequence();
			sLevel.AppendInterval(1);
			sLevel.Append(txtLevel.rectTransform.DOScaleX(0f, 0.5f).SetEase(Ease.InBack));
			sLevel.AppendCallback(()=>
				{
					txtLevel.text = String.Format("{0}", DGSingleton<GameData>.Instance.user.Level);
				});
			sLevel.Append(txtLevel.rectTransform.DOScaleX(1f, 0.5f).SetEase(Ease.OutBack));
			sLevel.Append(txtLevel.DOColor(Color.white, 0.01f));
			sLevel.AppendInterval(0.1f);
			sLevel.Append(txtLevel.DOColor(new Color32(194, 194, 195, 255), 0.01f));

			txtLevelProgress.text = String.Format("{0:F1}%", progress * 100f);
			imgLevelProgress.fillAmount = 1;
			Sequence sProgress = DOTween.Sequence();
			sProgress.AppendInterval(1);
			sProgress.Append(imgLevelProgress.DOFillAmount(progress, 1.5f).SetEase(Ease.OutCirc));

			DGSingleton<GameData>.Instance.isLevelUp = false;
		}
		else
		{
			txtLevel.text = String.Format("{0}", DGSingleton<GameData>.Instance.user.Level);
			txtLevelProgress.text = String.Format("{0:F1}%", progress * 100f);
			imgLevelProgress.fillAmount = progress;
		}

		if (DGSingleton<GameData>.Instance.isAdsShown)
		{
			DGSingleton<GameData>.Instance.isAdsShown = false;

			if (DGSingleton<GameData>.Instance.user.Level % 10 != 0 && UnityEngine.Random.Range(0, 100) < 30) {
				ShowAdsFreePromoPopup();
			}
		}

		if (PlayerPrefs.GetInt(Define.FACEBOOK_LIKE, 0) == 0)
		{
			objLikeGem.SetActive(true);
		}

		string currentDateText = String.Format("{0}{1:D2}{2:D2}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
		int inhouseOpenDate = PlayerPrefs.GetInt(Define.INHOUSE_OPEN_DATE, 0);
		int currentDate = Int32.Parse(currentDateText);

		if (inhouseOpenDate < currentDate) {
			objInhouseGem.SetActive(true);
		}

		if (PlayerPrefs.GetInt("INSTALL_DATE", 0) == 0)
		{
			PlayerPrefs.SetInt("INSTALL_DATE", currentDate);
			Firebase.Analytics.FirebaseAnalytics.SetUserProperty("INSTALL_DATE", currentDateText);
		}
    }

	private void SaveStageFromServer(int stageId)
	{
		string url = String.Format("{0}/admin/load_stage", Define.ServerUrl);
		JSONObject loadParam = new JSONObject(JSONObject.Type.OBJECT);
		loadParam.AddField("stageId", stageId);
		WWWForm loadForm = new WWWForm();
		loadForm.AddField("params", DGCipher.EncryptParam(loadParam.Print()));
		DGSingleton<DGWWW>.Instance.POST(url, loadForm, (WWW response)=>{
			DGSingleton<Indicator>.Instance.Hide();
			if (response != null) {
				JSONObject loadResponse = new JSONObject(response.text);
				if (loadResponse != null) {
					if (loadResponse.HasField("result_packet") && 
						loadResponse["result_packet"]["status"].n == 0 &&
						loadResponse.HasField("stageData") && 
						loadResponse["stageData"].HasField("stage") && 
						!loadResponse["stageData"]["stage"].IsNull) 
					{
						Stage stage = JsonUtility.FromJson<Stage>(loadResponse["stageData"]["stage"].ToString());
						StreamWriter srOutput = new StreamWriter(String.Format("assets/Resources/Stages/stage_{0}.txt", stageId), false);
						srOutput.WriteLine(JsonUtility.ToJson(stage));
						srOutput.Flush();
						srOutput.Close();

						Debug.LogError("Stage Saved " + stageId);

						if (stage.mission.type == (Mission.Type.Castle | Mission.Type.Princess)) {
							Debug.LogWarning("Mission ERROR!!!!!");
						}

						if (stageId < Define.STAGE_MAX) {
							SaveStageFromServer(stageId + 1);
						}
					}
				}
			}
		}, 10f);
	}

	private void UpdateStageSize9(int stageId)
	{
		JSONObject loadParam = new JSONObject(JSONObject.Type.OBJECT);
		loadParam.AddField("stageId", stageId);
		WWWForm loadForm = new WWWForm();
		loadForm.AddField("params", DGCipher.EncryptParam(loadParam.Print()));
		DGSingleton<DGWWW>.Instance.POST(String.Format("{0}/admin/load_stage", Define.ServerUrl), loadForm, (WWW loadResponse) => {
			DGSingleton<Indicator>.Instance.Hide();
			if (loadResponse != null) {
				JSONObject loadData = new JSONObject(loadResponse.text);
				if (loadData != null) {
					if (loadData.HasField("result_packet") && loadData["result_packet"]["status"].n == 0) {
						if (loadData.HasField("stageData")) {
							if (loadData["stageData"].HasField("stage") && 
							    !loadData["stageData"]["stage"].IsNull) {
								Stage stage = JsonUtility.FromJson<Stage>(loadData["stageData"]["stage"].ToString());
								if (stage.cells.Count < Define.BOARD_SIZE_X * Define.BOARD_SIZE_Y) {
									for (int i=0; i<14; i++) {
										stage.cells.Add((int)Stage.CellType.Hidden);
									}
								}
								JSONObject saveParam = new JSONObject(JSONObject.Type.OBJECT);
								saveParam.AddField("stageId", stageId);
								saveParam.AddField("stageData", DGMisc.EncodeBase64(JsonUtility.ToJson(stage)));
								WWWForm saveForm = new WWWForm();
								saveForm.AddField("params", DGCipher.EncryptParam(saveParam.Print()));
								DGSingleton<DGWWW>.Instance.POST(String.Format("{0}/admin/update_stage9", Define.ServerUrl), saveForm, (WWW response) => {
									DGSingleton<Indicator>.Instance.Hide();
									if (response != null) {
										JSONObject saveResponse = new JSONObject(response.text);
										if (saveResponse != null) {
											if (saveResponse.HasField("result_packet") && saveResponse["result_packet"]["status"].n == 0) {
												Debug.LogError("Map Saved :)" + stageId);
											} else {
												Debug.LogError("Map Save Failed :(" + stageId);
											}
											if (stageId < 1000) {
												UpdateStageSize9(stageId + 1);
											}
										}
									}
								}, 10f);
							} else {
								if (stageId < 1000) {
									UpdateStageSize9(stageId + 1);
								}
							}
						}
					} else {
						if (stageId < 1000) {
							UpdateStageSize9(stageId + 1);
						}
					}
				}
			}
		}, 10f);
	}

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (DGPopup.GetPopupCount() > 0)
            {
                DGPopup.BackButtonPressed();
            }
            else
            {
                if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.Door)
                {
                    DGPopup.Create<ExitPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EXIT, uiPopup);
                }
            }
        }
    }

    public void OnClickGift()
    {
        if (DGSingleton<GameData>.Instance.user.Level >= 10 && DGSingleton<GameData>.Instance.user.Level >= DGSingleton<GameData>.Instance.user.Level / 10 * 10 && PlayerPrefs.GetInt(String.Format("GIFT_{0}_COLLECTED", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10), 0) == 0)
        {
            giftReady.SetActive(false);
            giftNotYet.SetActive(true);
            DGPopup.Create<GotchaPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_GOTCHA, uiPopup);
            PlayerPrefs.SetInt(String.Format("GIFT_{0}_COLLECTED", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10), 1);
            txtGiftLevel.text = String.Format("Reach\n<size=22>Level <color=yellow>{0}</color></size>", (DGSingleton<GameData>.Instance.user.Level / 10 + 1) * 10);

            guideArrow.anchoredPosition = new Vector2(0f, 176f);
        }
    }

	public void ShowReviewPopup()
	{
		DGPopup.Create<ReviewPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_REVIEW, uiPopup);
	}

	public void ShowAdsFreePromoPopup()
	{
		if (UnityEngine.Random.Range(0, 1000) < 500) {
			if (DGSingleton<GameData>.Instance.launchTime.AddHours(1.5).Subtract(DateTime.UtcNow).TotalMinutes > 5) {
				DGPopup.Create<AdsBundlePopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ADS_BUNDLE, uiPopup);
			} else {
				DGPopup.Create<AdsPromoPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ADS_PROMO, uiPopup);
			}
		} else {
			DGPopup.Create<AdsPromoPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ADS_PROMO, uiPopup);
		}
	}

    public void RefreshText(bool animate = false, float delay = 0f)
    {
        if (animate)
        {
            int fromValue = Int32.Parse(txtGemCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat);
            DOVirtual.DelayedCall(delay, () =>
                {
                    DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtGemCount, fromValue, DGSingleton<GameData>.Instance.user.GemCount, 1f, "N0");
                });
        }
        else
        {
			txtGemCount.text = DGSingleton<GameData>.Instance.user.GemCount.ToString("N0", Define.numFormat);
        }

        txtLevel.text = String.Format("{0}", DGSingleton<GameData>.Instance.user.Level);
    }

    public void OnClickMainStage()
    {
        btnStart.interactable = false;
        btnGift.interactable = false;

        animDoor.Play("HEXA - Door Open");
        DGSingleton<GameData>.Instance.stage = DGSingleton<GameData>.Instance.user.Level;
        DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_GAME, 1.2f, true);

        DGSingleton<SFXManager>.Instance.PlayEffect("Door Open");
    }

    public void OnClickMainEditor()
    {
        DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_EDITOR, 0f, false);
    }

    public void OnClickSettings()
    {
        DGPopup.Create<SettingPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SETTING, uiPopup);
    }

    public void OnClickShop()
    {
        DGPopup.Create<ShopPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP, uiPopup);
    }

	public void OnClickGameCenter()
    {
        DGSingleton<GameCenterManager>.Instance.ShowLeaderBoard();
    }

	public void OnClickFacebook()
	{
		if (DGNative.IsFacebookAppInstalled()) {
			Application.OpenURL("fb://page/000000000000000");
		} else {
			Application.OpenURL("https://www.facebook.com/examplegamestudio/");
		}

		if (PlayerPrefs.GetInt(Define.FACEBOOK_LIKE, 0) == 0)
		{
			PlayerPrefs.SetInt(Define.FACEBOOK_LIKE, 1);
			DOVirtual.DelayedCall(1, ()=>{
				EarnItemPopup popup = DGPopup.Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, uiPopup);
				popup.Show(1, 0, 0);

				DGSingleton<GameData>.Instance.user.GemCount += 1;
				RefreshText(true, 1);

				objLikeGem.SetActive(false);
			});
		}
	}

    public void OnClickIxreRa()
    {
		PromoPopup popup = DGPopup.Create<PromoPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_PROMO, uiPopup);
		popup.onClose = () => {
			string currentDateText = String.Format("{0}{1:D2}{2:D2}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
			int inhouseOpenDate = PlayerPrefs.GetInt(Define.INHOUSE_OPEN_DATE, 0);
			int currentDate = Int32.Parse(currentDateText);

			if (inhouseOpenDate < currentDate) {
				objInhouseGem.SetActive(false);
				PlayerPrefs.SetInt(Define.INHOUSE_OPEN_DATE, currentDate);
				EarnItemPopup ePopup = DGPopup.Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, uiPopup);
				ePopup.Show(1, 0, 0);

				DGSingleton<GameData>.Instance.user.GemCount += 1;
				RefreshText(true, 1);
			}
		};
    }
}
