/*
 * Drives the running player through the main screen with the PlayerTest helpers. Each test boots
 * into a fresh save folder, sends tap, set, key and show commands, and waits in game seconds. It
 * then asserts on shown text, found objects, log lines, prefs and the GameData user. Prefs and
 * flags set right after Start, while the splash is still up, are read by the main screen when it
 * loads. Random prizes are read from the popup first and then used as the expected values.
 */
using System.Linq;
using DG;
using Firebase.Database;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The main screen and its popups, used through the player.</summary>
public class MainSceneTests : PlayerTest
{
    /// <summary>
    /// Looked up on each access, so asserts see whichever user GameData holds at that moment.
    /// </summary>
    static User User { get { return DGSingleton<GameData>.Instance.user; } }

    [Fact]
    public void MainScreenShowsSavedStateAndAnimatesLevelUp()
    {
        Start();
        // Saved as level 21 with the level-up flag on, the screen first shows 20. It counts up to
        // 21 in the next 3 seconds, and the gift marker appears then too.
        PlayerPrefs.SetInt(Define.LEVEL, 21);
        PlayerPrefs.SetInt(Define.GEM_COUNT, 1234);
        DGSingleton<GameData>.Instance.isLevelUp = true;
        Wait(2f);
        // Thousands are split by a space: 1234 shows as "1 234".
        Assert.Equal("1 234", Text("txtGemCount"));
        Assert.Equal("20", Text("txtLevel"));
        Assert.Null(Find("giftReady"));
        Wait(3f);
        Assert.Equal("21", Text("txtLevel"));
        Assert.Equal("4.0%", Text("txtLevelProgress"));
        Assert.Equal(0.04f, Find("imgLevelProgress").GetComponent<Image>().fillAmount, 3);
        Assert.NotNull(Find("btnGift/giftReady"));
        Assert.NotNull(Find("objLikeGem"));
        AssertNoErrors();
    }

    [Fact]
    public void StartOpensTheDoorAndFadesToTheGame()
    {
        StartAtMain();
        Do("tap btnStart");
        Assert.Equal("HEXA - Door Open", Find("uiDoor").GetComponent<Animator>().GetState());
        Wait(3.5f);
        Assert.Equal(Define.SCENE_GAME, Host.ActiveScene);
        Assert.DoesNotContain("Tip ", Do("show"));
    }

    [Fact]
    public void GiftChestGivesItsPrizes()
    {
        Start();
        PlayerPrefs.SetInt(Define.LEVEL, 10);
        Wait(2f);
        Do("tap btnGift");
        // Prizes are random, so they are read from the open popup before OK is tapped. For
        // example, gem prizes of 10 and 20 give gems = 30.
        var prizes = Find("GotchaPopup(Clone)").GetComponentsInChildren<GotchaItem>();
        int gems = prizes.Where(p => p.prize == GotchaItem.PrizeType.Gem).Sum(p => p.value);
        int hammers = prizes.Count(p => p.prize == GotchaItem.PrizeType.Hammer);
        Do("tap btnOk");
        Wait(1.5f);
        // The user starts at 100 gems and 3 hammers, so gems = 30 with one hammer prize gives
        // totals of 130 and 4.
        Assert.Equal(100 + gems, User.GemCount);
        Assert.Equal(3 + hammers, User.HammerCount);
        Assert.Equal((100 + gems).ToString(), Text("txtGemCount"));
        // The earn popup shows one object named Gem for each gem granted.
        Assert.Equal(gems, Find("EarnItemPopup(Clone)").GetComponentsInChildren<Transform>().Count(t => t.name == "Gem"));
        Assert.Equal(1, PlayerPrefs.GetInt("GIFT_20_COLLECTED"));
        Assert.Null(Find("giftReady"));
        AssertNoErrors();
    }

    [Fact]
    public void SettingsVolumesSupportersAndHiddenCloudSave()
    {
        StartAtMain();
        Do("tap btnSettings");
        Do("set slBGM 40");
        Assert.Equal("40%", Text("txtBGM"));
        // The slider value 40 shows as 40% and reaches the music volume as 0.40.
        Assert.Contains("MusicManager volume 0.40", Do("show"));
        Do("set slSFX 50");
        Do("tap btnSupporters");
        Assert.True(Printed("[audio] play Button delay 0 volume 0.5"));
        Do("tap SupporterPanel(Clone)/btnClose");
        Assert.Null(Find("SupporterPanel(Clone)"));
        Do("tap btnBgmMute");
        Assert.Equal(0, PlayerPrefs.GetInt("BgmVolumn"));
        Assert.Equal(50, PlayerPrefs.GetInt("SoundFxVolumn"));
        // Thirty taps on btnRookie start the hidden cloud save, which signs in and uploads the
        // user.
        for (int i = 0; i < 30; i++) Do("tap btnRookie");
        Wait(0.5f);
        string line = Host.Printed.First(l => l.StartsWith("[firebase] sign in with facebook.com: user "));
        // The user id is the last space-separated word of that line.
        string uid = line.Substring(line.LastIndexOf(' ') + 1);
        Assert.True(Printed("[firebase] set /users/" + uid + " = {\"level\":1,\"gemCount\":100"));
        Do("key escape");
        Wait(0.4f);
        Do("tap btnFacebook");
        Wait(3f);
        Assert.True(Printed("[firebase] set /users/" + uid + "/gemCount = 101"));
        // A write made straight to the database shows on screen and in the user within 0.1 s, so
        // the game follows changes to its record.
        Host.Run(() => FirebaseDatabase.DefaultInstance.RootReference.Child("users").Child(uid)
            .SetRawJsonValueAsync("{\"level\":9,\"gemCount\":555,\"hammerCount\":1,\"refreshCount\":2}"));
        Wait(0.1f);
        Assert.Equal("555", Text("txtGemCount"));
        Assert.Equal(new[] { 9, 1, 2 }, new[] { User.Level, User.HammerCount, User.RefreshCount });

        // The next launch on this device signs in by itself and brings the cloud copy back over lost prefs.
        System.IO.File.Delete(System.IO.Path.Combine(Save, "prefs.json"));
        StartAtMain();
        Assert.True(Printed("[firebase] sign in with facebook.com: user " + uid));
        Assert.Equal(new[] { "555", "9" }, new[] { Text("txtGemCount"), Text("txtLevel") });
    }

    [Fact]
    public void ShopShowsBundlesAndPricesAndGrantsOnlyWhenPaid()
    {
        StartAtMain();
        PlayerPrefs.SetInt(Define.IAP_Bundle_1, 1);
        Do("tap btnShop");
        Assert.Null(Find("objBundle1"));
        Assert.Null(Find("objBundle15"));
        Assert.Equal("$6.99", Text("objBundle7/txtPriceBundle7"));
        Do("tap objGem5");
        Wait(0.5f);
        // With BillingClient.Paid unset, the store refuses the purchase and no gems are given.
        Assert.True(Printed("[store] purchase com.ixrera.hexablast.iap.gem5: not paid"));
        // The restore button shows on iOS only; the platform is Android.
        Host.Run(() => Find("ShopPopup(Clone)").GetComponent<ShopPopup>().OnClickRestore());
        Wait(0.5f);
        Assert.True(Printed("[store] restore: 0 owned"));
        Assert.Equal(100, User.GemCount);
        UnityEngine.Purchasing.BillingClient.Paid = true;
        Do("tap objGem5");
        Wait(1f);
        // 100 + 500 from the gem5 pack = 600, granted after the receipt check.
        Assert.Equal(600, User.GemCount);
        Assert.Contains(Server.Requests, r => r.StartsWith("/iap/verify_receipt"));
        Assert.Null(Find("ShopPopup(Clone)"));
        Assert.NotNull(Find("EarnItemPopup(Clone)"));
        AssertNoErrors();
    }

    [Fact]
    public void FacebookPromoAndInHouseBanner()
    {
        StartAtMain();
        Do("tap btnFacebook");
        Wait(1.1f);
        Do("tap EarnItemPopup(Clone)/btnClose");
        Do("tap btnFacebook");
        Wait(1.1f);
        Assert.True(Printed("[app] open url https://www.facebook.com/"));
        // The two taps gave a single gem, 100 → 101, and removed the marker.
        Assert.Equal(101, User.GemCount);
        Assert.Null(Find("objLikeGem"));
        Do("tap btnPromo");
        Do("key escape");
        Wait(0.5f);
        Do("tap EarnItemPopup(Clone)/btnClose");
        Do("tap btnPromo");
        Do("key escape");
        Wait(0.5f);
        // The promo also pays only once: 101 → 102.
        Assert.Equal(102, User.GemCount);
        Assert.Null(Find("objInhouseGem"));
        Do("tap imgBanner");
        // One second past INHOUSE_REFRESH_TIME the banner has rotated, so the two taps open
        // different links.
        Wait(DGSingleton<FirebaseManager>.Instance.INHOUSE_REFRESH_TIME + 1);
        Do("tap imgBanner");
        Assert.True(Printed("[app] open url http://onelink.to/bingobay"));
        Assert.True(Printed("[app] open url http://onelink.to/starlink"));
        AssertNoErrors();
    }

    [Fact]
    public void LeaderboardShowsThroughPlayGames()
    {
        StartAtMain();
        Do("tap imgGameCenter");
        Assert.True(Printed("[playgames] leaderboards: no scores"));
    }

    [Fact]
    public void EscapeClosesTheNewestPopupThenOpensExit()
    {
        StartAtMain();
        Do("tap btnSettings");
        Do("tap btnSupporters");
        // Escape closes the newest popup first, supporters then settings, and opens the exit popup
        // only when none is left.
        Do("key escape");
        Assert.Null(Find("SupporterPanel(Clone)"));
        Do("key escape");
        Wait(0.4f);
        Assert.Null(Find("SettingPopup(Clone)"));
        Do("key escape");
        Assert.NotNull(Find("ExitPopup(Clone)"));
        Do("tap btnCancel");
        Wait(0.4f);
        Assert.Null(Find("ExitPopup(Clone)"));
        AssertNoErrors();
    }

    [Theory]
    [InlineData(2, "AdsBundlePopup(Clone)/txtPrice", "$9.99")]
    [InlineData(13, "AdsPromoPopup(Clone)/txtPrice", "$2.99")]
    public void PromoPopupAfterAnAd(int seed, string pricePath, string expectedPrice)
    {
        // The seed given to UnityEngine.Random after boot picks the popup shown after an ad: 2
        // gives the bundle at $9.99, 13 the promo at $2.99.
        Start(true, seed);
        DGSingleton<GameData>.Instance.isAdsShown = true;
        Wait(2f);
        Assert.Equal(expectedPrice, Text(pricePath));
        Do("tap btnBuy");
        Wait(0.5f);
        Assert.True(Printed("not paid"));
        Assert.False(DGSingleton<GameData>.Instance.IsAdsFree);
        AssertNoErrors();
    }
}
