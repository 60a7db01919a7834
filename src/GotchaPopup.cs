/*
 * Prize popup: OnClickOk credits each revealed item to the user, refreshes the main screen and
 * closes. Close sums the same items to spawn the earn-items display before the base close.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GotchaPopup : DGPopup
{
    public List<GotchaItem> realPrize;
    public void OnClickOk()
    {
        for(int i = 0; i < realPrize.Count; ++i)
        {
            if (realPrize[i].prize == GotchaItem.PrizeType.Gem)
            {
                DGSingleton<GameData>.Instance.user.GemCount += realPrize[i].value;
            }
            else if (realPrize[i].prize == GotchaItem.PrizeType.Hammer)
            {
                // Hammers and refreshes add 1 here, while Close sums their value; GotchaItem
                // leaves that value at 1 for these types, so the two agree.
                DGSingleton<GameData>.Instance.user.HammerCount += 1;
            }
            else if (realPrize[i].prize == GotchaItem.PrizeType.Refresh)
            {
                DGSingleton<GameData>.Instance.user.RefreshCount += 1;
            }
        }
        MainScene.Instance.RefreshText(true);

        Close();
    }

    public override void Close()
    {
        int gemCount = 0;
        int hammerCount = 0;
        int refreshCount = 0;

        for (int i = 0; i < realPrize.Count; ++i)
        {
            if (realPrize[i].prize == GotchaItem.PrizeType.Gem)
            {
                gemCount += realPrize[i].value;
            }
            else if (realPrize[i].prize == GotchaItem.PrizeType.Hammer)
            {
                hammerCount += realPrize[i].value;
            }
            else if (realPrize[i].prize == GotchaItem.PrizeType.Refresh)
            {
                refreshCount += realPrize[i].value;
            }
        }

        // Every Close spawns this display, but only OnClickOk credits the user.
        var popupEarnItem = Create<EarnItemPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_EARN_ITEM, transform.parent);
        popupEarnItem.Show(gemCount, hammerCount, refreshCount);

        base.Close();
    }

    public override void OnBackButtonPressed()
    {
    }
}
