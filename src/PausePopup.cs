/*
 * Handles the pause menu actions. Resume only closes the popup, while retry and home first log the
 * stage as ended without success to Fabric Answers and DGAnalytics. They then show an interstitial
 * ad and continue in its callback.
 */
using UnityEngine;
using Fabric.Answers;

public class PausePopup : DGPopup
{
    public void OnClickResume()
    {
        Close();
    }

    public void OnClickRetry()
    {
        if (GameScene.Instance != null)
            GameScene.Instance.RestartStage();

        // The logged count is the moves left, the stage's move allowance minus the moves made: 25
        // allowed and 18 made logs 7.
        var count = DGSingleton<GameData>.Instance.currentStageData.move - DGSingleton<GameData>.Instance.playData.moved; 
        Answers.LogLevelEnd(DGSingleton<GameData>.Instance.stage.ToString(), count, false);
        DGSingleton<DGAnalytics>.Instance.LogLevel(DGSingleton<GameData>.Instance.stage, count, false);

        // Close runs only from the ad callback, whatever isOk reports, so the popup stays open
        // until the ad flow calls back.
        DGSingleton<AdsManager>.Instance.ShowInterstitialAds(delegate(bool isOk)
        {
            Close();
        });        
    }

    public void OnClickHome()
    {
        if (DGSingleton<GameData>.Instance.board != null)
            GameObject.Destroy(DGSingleton<GameData>.Instance.board.gameObject);

        var count = DGSingleton<GameData>.Instance.currentStageData.move - DGSingleton<GameData>.Instance.playData.moved; 
        Answers.LogLevelEnd(DGSingleton<GameData>.Instance.stage.ToString(), count, false);
        DGSingleton<DGAnalytics>.Instance.LogLevel(DGSingleton<GameData>.Instance.stage, count, false);

        DGSingleton<AdsManager>.Instance.ShowInterstitialAds(delegate (bool isOk)
        {
            if (isOk)
            {
                DGSingleton<GameData>.Instance.isAdsShown = true;                
            }            

            // The fade to the main scene happens only when currentScreen is ClassicGame;
            // isAdsShown is set first whenever the ad succeeded.
            if (DGSingleton<GameData>.Instance.currentScreen == GameData.GameScreen.ClassicGame)
            {
                DGSingleton<Indicator>.Instance.FadeScene(Define.SCENE_MAIN, 0);
            }            
        });
    }

    public override void OnBackButtonPressed()
    {
        Close();
    }
}
