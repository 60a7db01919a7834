/*
 * Runs the screen for one level. It loads the stage definition from a JSON resource, fills in the
 * level, move, gem and item counters, and opens a tutorial popup on certain stage numbers before
 * asking GameManager to set up the mission and start play. It also handles the hammer and refresh
 * items. OnClickItem selects an item and opens its popup, whose close callback clears the
 * selection. OnClickCell then spends a hammer, and OnClickItemRefreshOk spends a refresh. Stage
 * number, board, user counts and current screen all live in the shared GameData singleton, which
 * every method reads or changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Firebase.RemoteConfig;

public class GameScene : MonoBehaviour
{
    /// <summary>
    /// None (0) means no item is selected. Hammer (1) and Refresh (2) are compared as ints with the
    /// index that OnClickItem receives from the UI.
    /// </summary>
    public enum ItemType
    {
        None = 0,
        Hammer,
        Refresh
    }

    /// <summary>
    /// Set in Awake to whichever GameScene woke last, and read through Instance.
    /// </summary>
    private static GameScene _instance;

    [Header("Animation")]
    public Animator animBlock;

    public Animator animGameUI;
    public Animator animButtons;

    [Header("Game")]
    public RectTransform gameParent;

    /// <summary>
    /// While this is not None, OnClickItem closes the open item popup instead of opening one, and
    /// OnClickCell acts only when it is Hammer. It is reset by the item popups' onClose callbacks
    /// and after a hammer is used.
    /// </summary>
    public ItemType selectedItem;
    public Text txtMoveCount;

    [Header("UI")]
    public RectTransform uiPopup;
    public GameObject itemHammerEffect;
    public GameObject itemRefreshEffect;
    public GameObject itemRefreshOk;

    /// <summary>
    /// Each object is switched on together with its item popup or effect and switched off again in
    /// the matching close callback or delayed call.
    /// </summary>
    public GameObject touchLockHammer;
    public GameObject touchLockRefresh;
    public GameObject touchLockBottom;
    public GameObject touchLockAll;

    public Text txtLevelA;
    public Text txtLevelB;
    public Text txtGemCount;
    public Text txtHammerCount;
    public GameObject hammerPlus;
    public Text txtRefreshCount;
    public GameObject refreshPlus;
    public GameObject btnShop;

    public static GameScene Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        // Assigned in Awake, so the static Instance is already set when any Start method of the
        // scene runs.
        _instance = this;

        // The screen view is logged only when the analytics instance exists.
        if(GoogleAnalyticsV4.getInstance() != null)
        {
            GoogleAnalyticsV4.getInstance().LogScreen("Game");
        }
            
     
    }

    /// <summary>
    /// Builds the level first, then writes the counters without animation, plays the opening button
    /// animation, and yields one frame.
    /// </summary>
    private IEnumerator Start()
    {
        StartClassicGame();

        RefreshText(false, 0f);

        animButtons.Play("HEXA - Door to Game");

        yield return 0;
    }


    private void Update()
    {
        // Escape goes to the popup system's back handling while any popup is open, and otherwise
        // opens the pause popup.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (DGPopup.GetPopupCount() > 0)
            {
                DGPopup.BackButtonPressed();
            }
            else
            {
                OnClickPause();
            }
        }
    }

    public void ShowReviewPopup(bool isNative = false)
    {
        var review = DGPopup.Create<ReviewPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_REVIEW, uiPopup);
        if (isNative)
        {
            review.isNative = true;
        }
    }

    /// <summary>
    /// With animate set, the starting value is parsed from the gem label's current text using
    /// thousands separators in Define.numFormat, so the label must hold a number formatted that
    /// way. After the delay, it animates from that value to the current GemCount over 1 second.
    /// </summary>
    public void RefreshText(bool animate = false, float delay = 0f)
    {
        if(animate)
        {
            int fromValue = int.Parse(txtGemCount.text, System.Globalization.NumberStyles.AllowThousands, Define.numFormat);
            DOVirtual.DelayedCall(delay, () =>
            {
                // The delayed call can fire after the scene has been torn down, so a destroyed
                // label is skipped.
                if (txtGemCount != null)
                {
                    DGSingleton<DGAnimation>.Instance.AnimateNumberUGUI(txtGemCount, fromValue, DGSingleton<GameData>.Instance.user.GemCount, 1f, "N0");
                }
            });
        }
        else
        {
            txtGemCount.text = DGSingleton<GameData>.Instance.user.GemCount.ToString("N0", Define.numFormat);
        }

        // A count above zero shows the number and hides the plus icon. Zero or below hides the
        // number and shows the plus icon, so the button reads as a purchase.
        if (DGSingleton<GameData>.Instance.user.HammerCount > 0)
        {
            txtHammerCount.gameObject.SetActive(true);
            hammerPlus.SetActive(false);
            txtHammerCount.text = DGSingleton<GameData>.Instance.user.HammerCount.ToString("N0", Define.numFormat);
        }
        else
        {
            txtHammerCount.gameObject.SetActive(false);
            hammerPlus.SetActive(true);
        }

        if (DGSingleton<GameData>.Instance.user.RefreshCount > 0)
        {
            txtRefreshCount.gameObject.SetActive(true);
            refreshPlus.SetActive(false);
            txtRefreshCount.text = DGSingleton<GameData>.Instance.user.RefreshCount.ToString("N0", Define.numFormat);
        }
        else
        {
            txtRefreshCount.gameObject.SetActive(false);
            refreshPlus.SetActive(true);
        }
    }

    /// <summary>
    /// Stage data is loaded before the old board is destroyed and the labels are filled. Both level
    /// labels show the same text, for example "Level 12". The move label is reset to white with the
    /// stage's move count.
    /// </summary>
    public void StartClassicGame()
    {
        DGSingleton<GameData>.Instance.currentScreen = GameData.GameScreen.ClassicGame;

        DGSingleton<GameData>.Instance.currentStageData = GetStageData(DGSingleton<GameData>.Instance.stage);

        if (DGSingleton<GameData>.Instance.board != null)
        {
            Destroy(DGSingleton<GameData>.Instance.board.gameObject);
        }

        Stage stage = DGSingleton<GameData>.Instance.currentStageData;

        txtLevelA.text = string.Format("Level {0}", DGSingleton<GameData>.Instance.stage);
        txtLevelB.text = string.Format("Level {0}", DGSingleton<GameData>.Instance.stage);
        txtMoveCount.text = stage.move.ToString();

        txtMoveCount.color = Color.white;

        // Only stages 1, 3, 5, 7, 8, 12, 15, 21, 36, 41, 51, 61 and 251 have a tutorial popup.
        // Each stage has its own prefab.
        TutorialPopup tutorial = null;
        if (DGSingleton<GameData>.Instance.stage == 1)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_1, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 3)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_3, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 5)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_5, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 7)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_7, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 8)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_8, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 12)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_12, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 15)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_15, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 21)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_21, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 36)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_36, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 41)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_41, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 51)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_51, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 61)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_61, uiPopup);
        }
        else if (DGSingleton<GameData>.Instance.stage == 251)
        {
            tutorial = DGPopup.Create<TutorialPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_TUTORIAL_251, uiPopup);
        }

        // On a tutorial stage, InitMission and StartGame run only from the popup's onClose, so
        // play waits until the tutorial is dismissed. On other stages they run at once.
        if (tutorial != null)
        {
            tutorial.onClose = () =>
            {
                GameManager.Instance.InitMission(() =>
                {
                    GameManager.Instance.StartGame();
                });
            };
        }
        else
        {
            GameManager.Instance.InitMission(() =>
            {
                GameManager.Instance.StartGame();
            });
        }
    }

    /// <summary>
    /// The stage number picks the resource path, for example 12 loads "Stages/stage_12".
    /// JsonUtility maps the text onto Stage, and empty text returns null.
    /// </summary>
    private Stage GetStageData(int stage)
    {
        var textAsset = Resources.Load<TextAsset>(string.Format("Stages/stage_{0}", stage));

        var jsonText = textAsset.text;

        if (!string.IsNullOrEmpty(jsonText))
        {
            return JsonUtility.FromJson<Stage>(jsonText);
        }
        return null;
    }

    public void RestartStage()
    {
        // Acts only when the current screen is the classic game. Elsewhere the call does nothing.
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            // The close animations are started, the board is destroyed and StartClassicGame
            // rebuilds everything. Unity defers Destroy to the end of the frame, so the old board
            // object still exists during this call.
            animGameUI.Play("HEXA - Game Close");
            animBlock.Play(Define.ANIM_BLOCK_HIDE);

            if (DGSingleton<GameData>.Instance.board != null)
            {
                Destroy(DGSingleton<GameData>.Instance.board.gameObject);
            }

            StartClassicGame();
        }
    }

    /// <summary>
    /// Removes the board before fading to the main scene with zero delay.
    /// </summary>
    public void ExitClassicGame()
    {
        if (DGSingleton<GameData>.Instance.board != null)
        {
            Destroy(DGSingleton<GameData>.Instance.board.gameObject);
        }

        DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_MAIN, 0f, false);
    }

    /// <summary>
    /// The two shakes run on animator layers 1 and 2. StopItemShake returns both layers to
    /// "Default".
    /// </summary>
    public void StartItemShake()
    {
        animGameUI.Play("HEXA - Item Hammer Shake", 1);
        animGameUI.Play("HEXA - Item Refresh Shake", 2);
    }

    public void StopItemShake()
    {
        animGameUI.Play("Default", 1);
        animGameUI.Play("Default", 2);
    }

    public void OnClickExitClassicGame()
    {
        ExitClassicGame();
    }

    public void OnClickPause()
    {
        DGPopup.Create<PausePopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_PAUSE, uiPopup);
    }

    public void OnClickSettings()
    {
        DGPopup.Create<SettingPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SETTING, uiPopup);
    }

    public void OnClickShop()
    {
        DGPopup.Create<ShopPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP, uiPopup);
    }

    /// <summary>
    /// Acts as a toggle. If an item is already selected, the first CommonPopup under uiPopup is
    /// closed, and its onClose clears the selection. With nothing selected, the index chooses
    /// hammer or refresh. StopItemShake runs at the end on every path.
    /// </summary>
    public void OnClickItem(int index)
    {
        if (selectedItem != ItemType.None)
        {
            if (selectedItem == ItemType.Hammer)
            {
                CommonPopup itemHamer = uiPopup.gameObject.GetComponentInChildren<CommonPopup>();
                if (itemHamer != null)
                {
                    itemHamer.Close();
                }
            }
            else if (selectedItem == ItemType.Refresh)
            {
                CommonPopup itemRefresh = uiPopup.gameObject.GetComponentInChildren<CommonPopup>();
                if (itemRefresh != null)
                {
                    itemRefresh.Close();
                }
            }
        }
        else
        {
            if (index == (int)ItemType.Hammer)
            {
                // Stage 7 allows the hammer even with a count of zero. Without any hammers, the
                // hammer shop popup opens instead.
                if (DGSingleton<GameData>.Instance.user.HammerCount > 0 || DGSingleton<GameData>.Instance.stage == 7)
                {
                    selectedItem = ItemType.Hammer;

                    CommonPopup itemHamer = DGPopup.Create<CommonPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ITEM_HAMMER, uiPopup);
                    // Clears the selection and hides the hammer effect and touch lock whenever the
                    // popup closes, however it was closed.
                    itemHamer.onClose = () =>
                    {
                        selectedItem = ItemType.None;
                        itemHammerEffect.SetActive(false);
                        touchLockHammer.SetActive(false);
                    };
                    itemHammerEffect.SetActive(true);
                    touchLockHammer.SetActive(true);
                }
                else
                {
                    DGPopup.Create<ItemShopPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP_HAMMER, uiPopup);
                }
            }
            else if (index == (int)ItemType.Refresh || DGSingleton<GameData>.Instance.stage == 15)
            {
                // Stage 15 allows refresh with a count of zero. Otherwise an empty count opens the
                // refresh shop popup.
                if (DGSingleton<GameData>.Instance.user.RefreshCount > 0 || DGSingleton<GameData>.Instance.stage == 15)
                {
                    selectedItem = ItemType.Refresh;

                    CommonPopup itemRefresh = DGPopup.Create<CommonPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_ITEM_REFRESH, uiPopup);
                    // Clears the selection and hides the confirm button, effect and touch lock
                    // that are switched on just below.
                    itemRefresh.onClose = () =>
                    {
                        selectedItem = ItemType.None;
                        itemRefreshOk.SetActive(false);
                        itemRefreshEffect.SetActive(false);
                        touchLockRefresh.SetActive(false);
                    };
                    itemRefreshOk.SetActive(true);
                    itemRefreshEffect.SetActive(true);
                    touchLockRefresh.SetActive(true);
                }
                else
                {
                    DGPopup.Create<ItemShopPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP_REFRESH, uiPopup);
                }
            }
        }

        StopItemShake();
    }

    /// <summary>
    /// Only reacts while the hammer is selected. A rainbow cell is always rejected. Any other cell
    /// needs at least one active block line, or a color jail, crystal, flat or zombie. For example,
    /// a cell whose lines are all inactive but which holds a crystal can be hit.
    /// </summary>
    public void OnClickCell(Cell cell)
    {
        if (selectedItem == ItemType.Hammer)
        {
            bool canMove = true;
            int checkNum = 0;

            if (cell.HasRainbow)
            {
                canMove = false;
            }

            for (int i = 0; i < cell.blockLines.Count; i++)
            {
                if (cell.blockLines[i].isActiveBlock)
                {
                    checkNum++;
                }
            }

            if (!cell.HasColorJail && !cell.HasCrystal && !cell.HasFlat && !cell.HasZombie && checkNum == 0)
            {
                canMove = false;
            }

            if (canMove)
            {
                // Closes the hammer popup first, and its onClose clears the selection and hides
                // the hammer lock.
                CommonPopup itemHamer = uiPopup.gameObject.GetComponentInChildren<CommonPopup>();
                if (itemHamer != null)
                {
                    itemHamer.Close();
                }

                // Blocks all touches for 1.596 seconds while the spawned hammer plays. Then the
                // lock is lifted, the cell is matched as a Hammer check, and the board gets a
                // short scale punch after 0.1 seconds.
                touchLockAll.SetActive(true);

                DOVirtual.DelayedCall(1.596f, () =>
                {
                    touchLockAll.SetActive(false);
                    GameManager.Instance.CheckMatch(cell, true, GameManager.CheckType.Hammer);
                    DGSingleton<GameData>.Instance.board.transform.DOPunchScale(new Vector3(-0.05f, -0.05f), 1f, 10, 1f).SetDelay(0.1f);
                });

                // The hammer prefab is placed at the cell's x and y with z set to 0, and removed
                // after 5 seconds.
                GameObject instance = Instantiate(DGSingleton<PrefabPool>.Instance.PREFAB_HAMMER, gameParent);
                instance.transform.position = new Vector3(cell.transform.position.x, cell.transform.position.y, 0f);
                instance.transform.localScale = Vector3.one;

                Destroy(instance, 5f);

                // On stage 7 the decrement is undone at once and the tutorial overlay is hidden,
                // so the tutorial hit costs nothing.
                DGSingleton<GameData>.Instance.user.HammerCount--;

                if (DGSingleton<GameData>.Instance.stage == 7)
                {
                    DGSingleton<GameData>.Instance.user.HammerCount++;
                    GameManager.Instance.uiTutorial.SetActive(false);
                }

                RefreshText(false, 0f);
                // Cleared here as well, because the popup may not have been found and closed
                // above.
                selectedItem = ItemType.None;

                if(GoogleAnalyticsV4.getInstance() != null)
                {
                    GoogleAnalyticsV4.getInstance().LogEvent("UseHammer", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
                }
                // Besides the optional Google Analytics event, the consumed item is always
                // recorded with the stage number.
                DGSingleton<DGAnalytics>.Instance.LogConsumeItem(DGSingleton<GameData>.Instance.stage, "Hammer");
            }
        }
    }

    /// <summary>
    /// Uses the same gate as OnClickItem: a positive refresh count or stage 15. Closing the popup
    /// runs its onClose, which clears the selection and hides the refresh overlays before the
    /// blocks are regenerated.
    /// </summary>
    public void OnClickItemRefreshOk()
    {
        if (DGSingleton<GameData>.Instance.user.RefreshCount > 0 || DGSingleton<GameData>.Instance.stage == 15)
        {
            CommonPopup itemRefresh = uiPopup.gameObject.GetComponentInChildren<CommonPopup>();
            if (itemRefresh != null)
            {
                itemRefresh.Close();
            }

            GameManager.Instance.GenerateBlocks(1f);

            // Same refund pattern as the hammer: the count drops by one, and on stage 15 it is
            // restored.
            DGSingleton<GameData>.Instance.user.RefreshCount--;
            if (DGSingleton<GameData>.Instance.stage == 15)
            {
                DGSingleton<GameData>.Instance.user.RefreshCount++;
            }

            RefreshText(false, 0f);


            if(GoogleAnalyticsV4.getInstance() != null)
            {
                GoogleAnalyticsV4.getInstance().LogEvent("UseRefresh", DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage.ToString(), DGSingleton<GameData>.Instance.stage);
            }

            DGSingleton<DGAnalytics>.Instance.LogConsumeItem(DGSingleton<GameData>.Instance.stage, "Refresh");
        }
    }
}
