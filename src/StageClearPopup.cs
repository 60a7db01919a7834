/*
 * The popup shown when a stage is cleared. OnEnable builds the level text, plays success sounds
 * and, in ClassicGame, logs the level end with the moves left. Next in ClassicGame asks AdsManager
 * for an interstitial and fades to the main scene whatever the result, setting isAdsShown only on
 * true. Close only deactivates the object, so re-enabling it runs OnEnable again.
 */
using DarkTonic.MasterAudio;
using Fabric.Answers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 게임종료 팝업
/// </summary>
public class StageClearPopup : DGPopup 
{
    #region Inspector
    public Animator anim;                   // 에니메이터
    public Text txtLevel;                   // 레벨 텍스트
    #endregion

    #region Private Method
    /// <summary>
    /// 초기화
    /// </summary>
    void OnEnable()
    {
        // Rich-text tags make the stage number yellow, italic and size 80 inside the label.
        txtLevel.text = string.Format("Level <i> <color=yellow><size=80>{0}</size></color></i>  Clear!", DGSingleton<GameData>.Instance.stage);
        
        DGSingleton<SFXManager>.Instance.PlayEffect("Success_1", 0.3f);
        DGSingleton<SFXManager>.Instance.PlayEffect("Success_2", 0.8f);
        DGSingleton<SFXManager>.Instance.PlayEffect("Star", 3.2f);

        // Moves left at clear time. Example: a stage allowing 30 moves cleared after 22 gives 8.
        int moveCount = DGSingleton<GameData>.Instance.currentStageData.move - DGSingleton<GameData>.Instance.playData.moved;

        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            // Both Fabric Answers and DGAnalytics get the stage and moves left, only for
            // ClassicGame.
            Answers.LogLevelEnd(DGSingleton<GameData>.Instance.stage.ToString(), moveCount, true);
            DGSingleton<DGAnalytics>.Instance.LogLevel(DGSingleton<GameData>.Instance.stage, moveCount, true);
        }

    }

    /// <summary>
    /// [다른 레벨하기] 버튼 클릭
    /// </summary>
    public void OnClickStageList()
    {
        if (GameScene.Instance != null)
        {
            // Exits through GameScene when one exists; the popup is deactivated in either case.
            GameScene.Instance.ExitClassicGame();
        }
        Close();
    }

    /// <summary>
    /// [Share] 버튼 클릭
    /// </summary>
    public void OnClickShare()
    {
        // Shares a fixed invitation text through the native share sheet.
        DGSingleton<DGNative>.Instance.ShareTextNative("Play Hexa Blast with me!\nhttp://app.example/hexablast");
    }

    /// <summary>
    /// [다음] 버튼 클릭
    /// </summary>
    public void OnClickNext()
    {
        if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
        {
            // The callback gets true only after a shown ad closes and false at once otherwise, and
            // the scene fade runs in both cases.
            DGSingleton<AdsManager>.Instance.ShowInterstitialAds((isOk) =>
            {
                if (isOk)
                {
                    DGSingleton<GameData>.Instance.isAdsShown = true;
                }
    
                DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_MAIN, showTip: false);
            });
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// 팝업 닫기-오버라이딩
    /// </summary>
    public override void Close()
    {
        // Deactivates instead of calling the base Close, keeping the object for reuse.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 백버튼 대응
    /// </summary>
    public override void OnBackButtonPressed()
    {
        if (DGSingleton<Indicator>.Instance.IsActive())
            return;

        // Back acts like the stage-list button unless the Indicator is active.
        OnClickStageList();
    }
    #endregion
}
