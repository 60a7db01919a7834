// Scene_Splash as the splash screen would hold it: SplashScene with its sound, and the managers
// that live across scenes (kept by their own Awake or, for the plugins, by the scene).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the splash scene's objects. It creates GameData, fills PrefabPool from both builders'
/// Prefabs, and gives SpritePool seven block colours with one beam material per colour. It then
/// adds the Indicator, the managers and an EventSystem kept across scene loads, and ends with
/// SplashScene.
/// </summary>
static class SplashBuilder
{
    public static void Build()
    {
        new GameObject("GameData").AddComponent<GameData>();

        var pool = new GameObject("PrefabPool").AddComponent<PrefabPool>();
        MainBuilder.Prefabs(pool);
        GameBuilder.Prefabs(pool);

        var sprites = new GameObject("SpritePool").AddComponent<SpritePool>();
        sprites.blockColors = new[]
        {
            new Color(0.91f, 0.30f, 0.24f), new Color(0.20f, 0.60f, 0.86f), new Color(0.18f, 0.80f, 0.44f), new Color(0.95f, 0.77f, 0.06f),
            new Color(0.61f, 0.35f, 0.71f), new Color(0.90f, 0.49f, 0.13f), new Color(0.10f, 0.74f, 0.61f),
        };
        sprites.matBeam = new List<Material>();
        sprites.spJailCount = new List<Sprite>();
        for (int i = 0; i < sprites.blockColors.Length; i++) sprites.matBeam.Add(new Material("Beam " + i));
        for (int i = 1; i <= 10; i++) sprites.spJailCount.Add(Ui.Art("Jail Count " + i));
        foreach (var f in typeof(SpritePool).GetFields())
            if (f.FieldType == typeof(Sprite)) f.SetValue(sprites, Ui.Art(f.Name));

        var indicator = new GameObject("Indicator").AddComponent<Indicator>();
        indicator.canvas = indicator.gameObject.AddComponent<Canvas>();
        indicator.canvas.sortingOrder = 100;
        indicator.indicator = Ui.Node("Loading", indicator.transform);
        indicator.imgBlack = Ui.Img("Black", indicator.indicator.transform, 0, 0, 720, 1280);
        indicator.cgFade = Ui.Add<CanvasGroup>("Fade", indicator.transform, 0, 0, 720, 1280, false);
        indicator.tips = new List<GameObject>();
        string[] tips = { "Fill a hexagon with one colour to clear it.", "Three in a row of one colour clear.", "Use the hammer to break a block.", "Refresh deals three new blocks." };
        for (int i = 0; i < tips.Length; i++) indicator.tips.Add(Ui.Label("Tip " + (i + 1), indicator.cgFade.transform, tips[i], 0, -500, false).gameObject);

        var music = new GameObject("MusicManager").AddComponent<MusicManager>();
        music.audioSource = music.gameObject.AddComponent<AudioSource>();
        new GameObject("SFXManager").AddComponent<SFXManager>();
        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("DGAnalytics").AddComponent<DGAnalytics>();
        new GameObject("GameCenterManager").AddComponent<GameCenterManager>();
        new GameObject("NotificationManager").AddComponent<NotificationManager>();
        Object.DontDestroyOnLoad(new GameObject("GAv4").AddComponent<GoogleAnalyticsV4>());

        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        events.AddComponent<StandaloneInputModule>();
        events.AddComponent<EventSystemDragModifier>();
        Object.DontDestroyOnLoad(events);

        var splash = new GameObject("SplashScene").AddComponent<SplashScene>();
        splash.audioIxrera = splash.gameObject.AddComponent<AudioSource>();
        Ui.Label("Logo", splash.transform, Define.GameTitle);
    }
}
