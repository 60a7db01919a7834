/*
 * Sells hammer and refresh packs for gems. Each button handler checks the user's GemCount against
 * a fixed price. On success it deducts the gems, adds the items and hands off to a shared
 * completion step, then reports the spend to the Facebook SDK and DGAnalytics. When the gems fall
 * short, no counts change and GameScene.Instance.OnClickShop is called instead. The completion
 * steps refresh GameScene's text, spawn a confirmation popup next to this one and play the close
 * animation, which OnBackButtonPressed also plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemShopPopup : DGPopup
{
    /// <summary>
    /// Plays the "HEXA - Popup Close2" state after each successful purchase and on back press, so
    /// it must be assigned before any purchase succeeds.
    /// </summary>
    public Animator anim;

    /// <summary>
    /// Buys one hammer for 50 gems; the check uses &gt;=, so a balance of exactly 50 succeeds and
    /// leaves 0.
    /// </summary>
    public void OnClickHammer1()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 50)
        {
            // Gems and the hammer count change before BuyHammerCompleted, so the RefreshText call
            // there shows the new totals.
            DGSingleton<GameData>.Instance.user.GemCount -= 50;
            DGSingleton<GameData>.Instance.user.HammerCount += 1;

            BuyHammerCompleted();

            // The Facebook event is skipped while the SDK is not initialized, but the DGAnalytics
            // log below still runs either way.
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 50, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Hammer" }
				});
            }

            // The level passed here is read after the gem deduction, and the item tag and amount
            // match the Facebook event above.
            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Hammer", 50);
        }
        else
        {
            // With too few gems nothing is deducted or logged, and control passes to GameScene's
            // OnClickShop.
            GameScene.Instance.OnClickShop();
        }

    }

    /// <summary>
    /// Three hammers for 105 gems, 35 per hammer against 50 for a single one.
    /// </summary>
    public void OnClickHammer3()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 105)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 105;
            DGSingleton<GameData>.Instance.user.HammerCount += 3;

            BuyHammerCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 105, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Hammer" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Hammer", 105);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    /// <summary>
    /// Nine hammers for 270 gems, 30 each; a balance of 269 fails the check and changes nothing.
    /// </summary>
    public void OnClickHammer9()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 270)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 270;
            DGSingleton<GameData>.Instance.user.HammerCount += 9;

            BuyHammerCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 270, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Hammer" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Hammer", 270);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    /// <summary>
    /// Eighteen hammers for 495 gems, 27.5 each, the lowest unit price of the four packs.
    /// </summary>
    public void OnClickHammer18()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 495)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 495;
            DGSingleton<GameData>.Instance.user.HammerCount += 18;

            BuyHammerCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 495, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Hammer" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Hammer", 495);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    /// <summary>
    /// Refresh packs mirror the hammer packs in price and quantity (1 for 50, 3 for 105, 9 for 270,
    /// 18 for 495). They raise RefreshCount instead, call BuyRefreshCompleted and tag their events
    /// as "Refresh".
    /// </summary>
    public void OnClickRefresh1()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 50)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 50;
            DGSingleton<GameData>.Instance.user.RefreshCount += 1;

            BuyRefreshCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 50, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Refresh" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Refresh", 50);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    public void OnClickRefresh3()
    {
        if (DGSingleton<GameData>.Instance.user.GemCount >= 105)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 105;
            DGSingleton<GameData>.Instance.user.RefreshCount += 3;

            BuyRefreshCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 105, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Refresh" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Refresh", 105);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    public void OnClickRefresh9()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 270)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 270;
            DGSingleton<GameData>.Instance.user.RefreshCount += 9;

            BuyRefreshCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 270, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Refresh" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Refresh", 270);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    public void OnClickRefresh18()
    {

        if (DGSingleton<GameData>.Instance.user.GemCount >= 495)
        {
            DGSingleton<GameData>.Instance.user.GemCount -= 495;
            DGSingleton<GameData>.Instance.user.RefreshCount += 18;

            BuyRefreshCompleted();

            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogAppEvent("fb_mobile_spent_credits", 495, new Dictionary<string, object>()
				{
					{ "mygame_purchased_item", "Refresh" }
				});
            }

            DGSingleton<DGAnalytics>.Instance.LogSpentCredits(DGSingleton<GameData>.Instance.user.Level, "Refresh", 495);
        }
        else
        {
            GameScene.Instance.OnClickShop();
        }
    }

    /// <summary>
    /// Shared finish for every hammer purchase; the text refresh is skipped when no GameScene
    /// instance exists.
    /// </summary>
    private void BuyHammerCompleted()
    {
        if (GameScene.Instance != null)
            GameScene.Instance.RefreshText();

        // The confirmation popup is parented to this popup's parent, not to this popup, so it sits
        // beside it while the close animation plays.
        Create<CommonPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP_HAMMER_OK, transform.parent);

        anim.Play("HEXA - Popup Close2");
    }

    /// <summary>
    /// Same sequence as BuyHammerCompleted, using the refresh confirmation prefab.
    /// </summary>
    private void BuyRefreshCompleted()
    {
        if (GameScene.Instance != null)
            GameScene.Instance.RefreshText();

        Create<CommonPopup>(DGSingleton<PrefabPool>.Instance.PREFAB_POPUP_SHOP_REFRESH_OK, transform.parent);

        anim.Play("HEXA - Popup Close2");
    }

    /// <summary>
    /// Back press plays the same close animation as a purchase, without buying anything.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        anim.Play("HEXA - Popup Close2");
    }
}
