/*
 * Clickable promotion banner that opens urlGoogle and logs that URL with the current stage to
 * Google Analytics when an instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoPopupBanner : MonoBehaviour
{
    public string urlApple;
    public string urlGoogle;
    public string urlOneLink;

    public void OnClick()
    {
        Application.OpenURL(urlGoogle);

        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogEvent("PromoPopup", urlGoogle, DGSingleton<GameData>.Instance.stage.ToString(), 1);
    }
}
