/*
 * Asks the player to rate the game; showing it stores the FirebaseManager's REVIEW_POPUP_ID under
 * Define.KEY_REVIEWED_ID and logs the display.
 */
using UnityEngine;

public class ReviewPopup : DGPopup
{
    public Animator anim;

    public bool isNative = false;

    public override void Start()
    {
        base.Start();

        PlayerPrefs.SetInt(Define.KEY_REVIEWED_ID, DGSingleton<FirebaseManager>.Instance.REVIEW_POPUP_ID);

        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogEvent("Review", "ShowPopup", DGSingleton<GameData>.Instance.stage.ToString(), 1);
    }

    public override void Close()
    {
        base.Close();
    }

    public void OnClickReview()
    {
        // isNative selects DGNative's in-app prompt, otherwise Define.ReviewUrl opens. Either way
        // the close animation plays and the choice is logged.
        if (isNative)
        {
            DGSingleton<DGNative>.Instance.ShowNativeReview();
        }
        else
        {
            Application.OpenURL(Define.ReviewUrl);
        }

        anim.Play("HEXA - Popup Close2");

        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogEvent("Review", "GoWrite", DGSingleton<GameData>.Instance.stage.ToString(), 1);
    }

    public override void OnBackButtonPressed()
    {
        anim.Play("HEXA - Popup Close2");
    }
}
