/*
 * Quit confirmation popup: quitting kills the current process at once, while back plays the close
 * animation instead of calling Close.
 */
using UnityEngine;
using DG.Tweening;

public class ExitPopup : DGPopup
{
    public Animator anim;

    public void OnClickQuit()
    {
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    public override void OnBackButtonPressed()
    {
        anim.Play("HEXA - Popup Close2");
    }
}
