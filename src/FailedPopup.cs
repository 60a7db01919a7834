/*
 * Level-failed popup. Start logs the level end and the moves left to analytics. Its buttons leave
 * the classic game, restart the stage or just close, with an interstitial ad first when the remote
 * flag asks for it. Close fires onClose once. Tapping the sleeping zombie pays one gem on the
 * tenth tap.
 */
using UnityEngine;
using DG.Tweening;
using I2.Loc;

public class FailedPopup : DGPopup
{
    public Animator anim;
    public System.Action onClose;

    public Localize locBody;
    public Animator animZombie;
    private int zombieTapCount;

    public override void Start()
    {
        base.Start();
        // Because the count starts at a random 0 to 4, the gem arrives after 6 to 10 taps.
        zombieTapCount = Random.Range(0, 5);

        // Moves left is the stage's move limit minus the moves used; for example, 30 − 27 = 3.
        int leftMove = DGSingleton<GameData>.Instance.currentStageData.move - DGSingleton<GameData>.Instance.playData.moved;
        Fabric.Answers.Answers.LogLevelEnd(DGSingleton<GameData>.Instance.stage.ToString(), leftMove, false);
        DGSingleton<DGAnalytics>.Instance.LogLevel(DGSingleton<GameData>.Instance.stage, leftMove, false);
    }

    public override void Close()
    {
        if(onClose != null)
        {
            onClose();
            onClose = null;
        }

        base.Close();
    }

    public void SetAsNoPlace()
    {
        locBody.SetTerm("No_More_Place");
    }

    public void OnClickStageList()
    {
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            if (DGSingleton<FirebaseManager>.Instance.SHOW_ADS_ON_FAIL)
            {
                // The exit runs inside the ad callback whether or not an ad showed; isOk only
                // records that one was shown.
                DGSingleton<AdsManager>.Instance.ShowInterstitialAds((isOk) =>
                {
                    if (isOk)
                    {
                        DGSingleton<GameData>.Instance.isAdsShown = true;
                    }

                    if (GameScene.Instance != null)
                    {
                        // In the classic game this button leaves through ExitClassicGame and does
                        // not call Close here.
                        GameScene.Instance.ExitClassicGame();
                    }
                });
            }
            else
            {
                if (GameScene.Instance != null)
                {
                    GameScene.Instance.ExitClassicGame();
                }
            }
        }
        else
        {
            Close();
        }
    }

    public void OnClickShare()
    {
        DGSingleton<DGNative>.Instance.ShareTextNative("Play Hexa Blast with me!\nhttp://onelink.to/hexablast");
    }

    public void OnClickRetry()
    {
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            if (DGSingleton<FirebaseManager>.Instance.SHOW_ADS_ON_FAIL)
            {
                DGSingleton<AdsManager>.Instance.ShowInterstitialAds((isOk) =>
                {
                    if (isOk)
                    {
                        DGSingleton<GameData>.Instance.isAdsShown = true;
                    }

                    if (GameScene.Instance != null)
                    {
                        GameScene.Instance.RestartStage();
                    }
                    // Close follows the restart on both paths; when an ad is shown it runs inside
                    // the ad callback.
                    Close();
                });
            }
            else
            {
                if (GameScene.Instance != null)
                {
                    GameScene.Instance.RestartStage();
                }
                Close();
            }
        }
        else
        {
            Close();
        }
    }

    public void OnClickZombie()
    {
        zombieTapCount++;
        // Taps below 10 cycle through three hit animations by count mod 3, so tap 7 plays "2-1".
        if(zombieTapCount < 10)
        {
            animZombie.Play(string.Format("Zombie zzz 2-{0}", zombieTapCount % 3));
            DGSingleton<SFXManager>.Instance.PlayEffect("ZombieHit");
        }
        else if(zombieTapCount == 10)
        {
            // Only the tenth tap pays the gem; later taps match neither branch and do nothing.
            animZombie.Play("Zombie zzz 3");
            DGSingleton<SFXManager>.Instance.PlayEffect("KillZombie");
            var popupEarnItem = Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, transform.parent);
            popupEarnItem.Show(1, 0, 0);

            DGSingleton<GameData>.Instance.user.GemCount += 1;

            if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
            {
                GameScene.Instance.RefreshText(true);
            }
        }
    }

    public override void OnBackButtonPressed()
    {
        // Back is ignored while the busy indicator is showing.
        if (!DGSingleton<Indicator>.Instance.IsActive())
        {
            OnClickStageList();
        }
    }
}
