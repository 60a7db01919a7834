/*
 * Promotion popup that opens a given URL and logs that link with the current stage to Google
 * Analytics. Close runs the one-shot onClose callback first, and back press plays the close
 * animation.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PromoPopup : DGPopup
{
    public Animator anim;
    public System.Action onClose;

    public override void Start()
    {
        base.Start();        
    }    

    public override void Close()
    {
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }

        base.Close();
    }

    public void OpenLink(string url)
    {
        Application.OpenURL(url);

        if (GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogEvent("PromoPopup", url, DGSingleton<GameData>.Instance.stage.ToString(), 1);
    }

    public override void OnBackButtonPressed()
    {
        anim.Play("HEXA - Popup Close2");
    }
}
