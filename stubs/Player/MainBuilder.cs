// Scene_Main as the main screen would hold it: MainScene on its canvas with the door, gem and level
// texts, buttons, gift chest and in-house banner; and the popups it opens, as prefabs in PrefabPool.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the main screen in code: Build lays out MainScene's canvas, fills its fields and binds
/// its buttons to callbacks by method name. Prefabs builds each popup through Popup&lt;T&gt;, which
/// adds a dimmed full-screen image and sets an anim field when the type has one. Popup&lt;T&gt;
/// then runs the fill action, adds a close button when a method name is given, and returns the
/// object as a prefab that Prefabs stores in a PrefabPool field.
/// </summary>
static class MainBuilder
{
    public static void Build()
    {
        var main = Ui.Add<MainScene>("MainScene", null, 0, 0, 720, 1280);
        main.gameObject.AddComponent<Canvas>();
        var ui = main.uiParent = (RectTransform)Ui.Node("uiParent", main.transform, 0, 0, 720, 1280).transform;
        var background = Ui.Add<OffsetLoop>("imgBackground", ui, 0, 0, 720, 1280);
        background.material = new Material("Background Stripes");
        background.frame = 4;
        background.duration = 1f;
        main.txtGemCount = Ui.Label("txtGemCount", ui, "", -250, 590);
        main.btnShop = Btn("btnShop", ui, main, "OnClickShop", 250, 590).gameObject;
        main.txtLevel = Ui.Label("txtLevel", ui, "", 0, 380);
        main.txtLevelProgress = Ui.Label("txtLevelProgress", ui, "", 0, 320);
        main.imgLevelProgress = Ui.Img("imgLevelProgress", ui, 0, 280, 400, 30);
        main.btnGift = Btn("btnGift", ui, main, "OnClickGift", 0, 500);
        main.giftNotYet = Ui.Img("giftNotYet", main.btnGift.transform).gameObject;
        main.txtGiftLevel = Ui.Label("txtGiftLevel", main.giftNotYet.transform);
        main.giftReady = Off("giftReady", main.btnGift.transform);
        main.giftParticle = Off("giftParticle", main.btnGift.transform);
        main.giftParticle.AddComponent<DGAutoLoader>().prefabForLoad = Ui.Prefab(Ui.Node("Chest Sparkles", null).AddComponent<ParticleSystem>().gameObject);
        main.btnStart = Btn("btnStart", ui, main, "OnClickMainStage");
        main.btnAllClear = Off("btnAllClear", ui);
        main.guideArrow = Ui.Img("guideArrow", ui, 0, 176, 60, 60).rectTransform;
        Btn("btnEditor", ui, main, "OnClickMainEditor", -300, -560);
        main.imgGameCenter = Btn("imgGameCenter", ui, main, "OnClickGameCenter", -150, -560).image;
        main.objLikeGem = Off("objLikeGem", Btn("btnFacebook", ui, main, "OnClickFacebook", 0, -560).transform);
        main.objInhouseGem = Off("objInhouseGem", Btn("btnPromo", ui, main, "OnClickIxreRa", 150, -560).transform);
        Btn("btnSettings", ui, main, "OnClickSettings", 300, -560);
        var banner = Ui.Btn("imgBanner", Ui.Node("InHouse", ui, 0, -420, 720, 120).transform, null, null);
        var inHouse = banner.transform.parent.gameObject.AddComponent<InHouse>();
        inHouse.imgBanner = banner.gameObject.AddComponent<DG.DGPicture>();
        banner.onClick.AddPersistentCall(inHouse, "OnClick");
        main.uiDoor = Ui.Node("uiDoor", main.transform, 0, 0, 720, 1280);
        main.animDoor = Ui.Anim(main.uiDoor, "HEXA - Door Close@0.2=PlaySound(Door Close)");
        main.uiDoor.AddComponent<SFXAnimatorPlayer>();
        main.uiPopup = (RectTransform)Ui.Node("uiPopup", main.transform, 0, 0, 720, 1280).transform;
    }

    public static void Prefabs(PrefabPool pool)
    {
        pool.PREFAB_POPUP_SETTING = Popup<SettingPopup>("OnBackButtonPressed", p =>
        {
            p.slBGM = Ui.Slide("slBGM", p.transform, p, "OnBgmValueChanged", 100, 200);
            p.slSFX = Ui.Slide("slSFX", p.transform, p, "OnSfxValueChanged", 100, 0);
            p.txtBGM = Ui.Label("txtBGM", p.transform, "", 220, 200);
            p.txtSFX = Ui.Label("txtSFX", p.transform, "", 220, 0);
            Btn("btnBgmMute", p.transform, p, "OnClickBgmMute", -250, 200);
            Btn("btnSfxMute", p.transform, p, "OnClickSfxMute", -250, 0);
            Btn("btnSupporters", p.transform, p, "OnClickSupporters", 0, -200);
            Ui.Btn("btnRookie", p.transform, p, "OnClickRookie", null, -300, 560, sound: false).image.color = new Color(1, 1, 1, 0);
        });
        pool.PREFAB_POPUP_SUPPORTER = Popup<Ixrera.SupporterPanel>("Close", p => Ui.Label("txtTitle", p.transform, "Supporters", 0, 500));
        pool.PREFAB_POPUP_SHOP = Popup<ShopPopup>("OnBackButtonPressed", p =>
        {
            float y = 500;
            foreach (var n in "Bundle1 Bundle7 Bundle15 Bundle30 Bundle50 Bundle100 AdsFree Gem80 Gem50 Gem20 Gem10 Gem5 Gem1".Split(' '))
            {
                var b = Btn("obj" + n, p.transform, p, "OnClick" + n, 0, y -= 70, !n.StartsWith("Bundle"));
                typeof(ShopPopup).GetField("obj" + n).SetValue(p, b.gameObject);
                typeof(ShopPopup).GetField("txtPrice" + n).SetValue(p, Ui.Label("txtPrice" + n, b.transform, "", 150));
            }
            p.objMore = Btn("objMore", p.transform, p, "OnClickMore", 0, y - 70).gameObject;
            p.btnRestore = Btn("btnRestore", p.transform, p, "OnClickRestore", -250, 560).gameObject;
        });
        pool.PREFAB_POPUP_ADS_PROMO = Popup<AdsPromoPopup>("Close", p =>
        {
            p.txtPrice = Ui.Label("txtPrice", p.transform);
            Btn("btnBuy", p.transform, p, "OnClickBuy", 0, -200);
        });
        pool.PREFAB_POPUP_ADS_BUNDLE = Popup<AdsBundlePopup>("Close", p =>
        {
            p.txtTime = Ui.Label("txtTime", p.transform, "", 0, 300);
            p.txtOriginPrice = Ui.Label("txtOriginPrice", p.transform, "", 0, 100);
            p.txtPrice = Ui.Label("txtPrice", p.transform);
            Btn("btnBuy", p.transform, p, "OnClickBuy", 0, -200);
        });
        pool.PREFAB_POPUP_EXIT = Popup<ExitPopup>(null, p =>
        {
            Btn("btnQuit", p.transform, p, "OnClickQuit", -150, -200);
            Btn("btnCancel", p.transform, p, "OnBackButtonPressed", 150, -200);
        });
        pool.PREFAB_POPUP_GOTCHA = Popup<GotchaPopup>(null, p =>
        {
            p.realPrize = new List<GotchaItem>();
            for (int i = 0; i < 3; i++)
            {
                var item = Ui.Add<GotchaItem>("GotchaItem", p.transform, i * 200 - 200);
                item.objGem = Off("objGem", item.transform);
                item.txtGemCount = Ui.Label("txtGemCount", item.objGem.transform);
                item.objHammer = Off("objHammer", item.transform);
                item.objRefresh = Off("objRefresh", item.transform);
                p.realPrize.Add(item);
            }
            Btn("btnOk", p.transform, p, "OnClickOk", 0, -300);
        });
        pool.PREFAB_POPUP_EARN_ITEM = Popup<EarnItemPopup>("Close", p =>
        {
            p.gems = Many("Gem", 50, p.transform);
            p.hammers = Many("Hammer", 2, p.transform);
            p.refreshes = Many("Refresh", 2, p.transform);
        });
        pool.PREFAB_POPUP_PROMO = Popup<PromoPopup>("OnBackButtonPressed", p =>
        {
            float y = 400;
            foreach (var game in new[] { "bingobay", "starlink", "cubylink" })
            {
                var b = Ui.Btn("Banner", p.transform, null, null, null, 0, y -= 200);
                var banner = b.gameObject.AddComponent<PromoPopupBanner>();
                banner.urlApple = banner.urlGoogle = banner.urlOneLink = "http://onelink.to/" + game;
                b.onClick.AddPersistentCall(banner, "OnClick");
            }
        });
        pool.PREFAB_POPUP_REVIEW = Popup<ReviewPopup>("OnBackButtonPressed", p => Btn("btnReview", p.transform, p, "OnClickReview", 0, -200));
    }

    /// <summary>A full-screen popup template: its close state ends in Close; a close button calls close.</summary>
    static GameObject Popup<T>(string close, System.Action<T> fill) where T : DGPopup
    {
        var p = Ui.Add<T>(typeof(T).Name, null, 0, 0, 720, 1280);
        p.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        var anim = typeof(T).GetField("anim");
        if (anim != null) anim.SetValue(p, Ui.Anim(p.gameObject, "HEXA - Popup Close2@0.3=Close"));
        fill(p);
        if (close != null) Btn("btnClose", p.transform, p, close, 300, 560);
        return Ui.Prefab(p.gameObject);
    }

    static Button Btn(string name, Transform parent, Object target, string method, float x = 0, float y = 0, bool active = true)
    {
        return Ui.Btn(name, parent, target, method, null, x, y, active);
    }

    static GameObject Off(string name, Transform parent) { return Ui.Img(name, parent, 0, 0, 100, 100, false).gameObject; }

    static List<GameObject> Many(string name, int count, Transform parent)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < count; i++) list.Add(Off(name, parent));
        return list;
    }
}
