/*
 * Offered when the player runs out of moves. It reports the choice through onClose, passing true
 * for extra moves and false for declining. The callback is cleared after use, so it fires at most
 * once.
 */
using UnityEngine;
using DG.Tweening;

public class FailedMovePopup : DGPopup
{
    public Animator anim;
    public System.Action<bool> onClose;

    public void OnClickClose()
    {
        if(onClose != null)
        {
            onClose(false);
            onClose = null;
        }

        Close();
    }

    public void OnClickExtraMove()
    {
        // With fewer than 20 gems the popup stays open and the shop opens; nothing here deducts
        // gems, so that is left to the onClose handler.
        if(DGSingleton<GameData>.Instance.user.GemCount >= 20)
        {
            if (onClose != null)
            {
                onClose(true);
                onClose = null;
            }

            Close();
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    public override void OnBackButtonPressed()
    {
        OnClickClose();
    }
}
