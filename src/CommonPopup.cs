/*
 * Generic popup whose Close runs the optional onClose callback once and clears it before closing,
 * so a later Close does not fire it again; back calls Close.
 */
using UnityEngine;
using DG.Tweening;

public class CommonPopup : DGPopup
{
    public System.Action onClose;

    public override void Close()
    {
        if(onClose != null)
        {
            onClose();
            onClose = null;
        }

        base.Close();
    }

    public override void OnBackButtonPressed()
    {
        Close();
    }
}
