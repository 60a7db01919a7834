// Scene_Game and the game's prefabs as the scene and prefab files would hold them: GameScene and
// GameManager with the game UI, the board, cells, blocks, obstacles, particles and in-game popups.
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game screen in code: Build lays out the canvas with GameScene, and copies the
/// GameManager's references from BuildGameManager into the scene's fields. BuildGameManager builds
/// the board and block parents, the mission and move UI, the touch locks, the tutorial and the
/// stage clear popup. Prefabs builds each prefab root through Root, which records it under a
/// PrefabPool field name. Its last loop sets those fields by reflection, so every name passed to
/// Root must match a public PrefabPool field. Lines adds one BlockLine per enum value, and Kids
/// builds image children along "a/b" paths.
/// </summary>
static class GameBuilder
{
    public static void Build()
    {
        var canvas = Ui.Add<Canvas>("Canvas", null, 0, 0, 720, 1280).transform;
        var scene = canvas.gameObject.AddComponent<GameScene>();
        canvas.gameObject.AddComponent<FPSDisplay>();
        var gm = BuildGameManager(canvas);
        scene.animBlock = gm.animBlock;
        scene.animGameUI = gm.animGameUI;
        scene.uiPopup = gm.uiPopup;
        scene.txtMoveCount = gm.txtMoveCount;
        scene.touchLockAll = gm.touchLockAll;
        scene.touchLockBottom = gm.touchLockBottom;
        scene.gameParent = (RectTransform)gm.boardParent.parent;

        var ui = gm.animGameUI.transform;
        scene.txtLevelA = Ui.Label("txtLevelA", ui, "", 0, 610);
        scene.txtLevelB = Ui.Label("txtLevelB", ui, "", 0, 470);
        Ui.Btn("btnPause", ui, scene, "OnClickPause", null, -290, 610);
        Ui.Btn("btnSettings", ui, scene, "OnClickSettings", null, -120, 610);
        scene.btnShop = Ui.Btn("btnShop", ui, scene, "OnClickShop", null, 270, 610).gameObject;
        scene.txtGemCount = Ui.Label("txtGemCount", scene.btnShop.transform);

        scene.animButtons = Ui.Anim(Ui.Node("Buttons", canvas, 0, -590, 720, 100));
        Text Item(string kind, int index, float x, out GameObject plus)
        {
            var button = Ui.Btn("btn" + kind, scene.animButtons.transform, scene, "OnClickItem", index, x);
            plus = Ui.Img(kind.ToLower() + "Plus", button.transform, 60, 30, 40, 40).gameObject;
            return Ui.Label("txt" + kind + "Count", button.transform, "", 60, 30);
        }
        scene.txtHammerCount = Item("Hammer", 1, -200, out scene.hammerPlus);
        scene.txtRefreshCount = Item("Refresh", 2, 0, out scene.refreshPlus);
        scene.itemRefreshOk = Ui.Btn("itemRefreshOk", scene.animButtons.transform, scene, "OnClickItemRefreshOk", null, 200, 0, false).gameObject;
        // The effects only light the board; the item locks cover the blocks, so only the board takes a touch.
        foreach (var field in new[] { "itemHammerEffect", "itemRefreshEffect" })
            typeof(GameScene).GetField(field).SetValue(scene, NoTouch(Ui.Img(field, canvas, 0, 0, 720, 1280, false)));
        scene.touchLockHammer = Ui.Img("touchLockHammer", canvas, 0, -470, 720, 200, false).gameObject;
        scene.touchLockRefresh = Ui.Img("touchLockRefresh", canvas, 0, -470, 720, 200, false).gameObject;
    }

    /// <summary>The GameManager with its parents (game, board, blocks, missions, popups), move text, frames,
    /// touch locks, tutorial and the stage clear popup: the game scene and the editor scene both hold it.</summary>
    public static GameManager BuildGameManager(Transform canvas)
    {
        var gm = Ui.Add<GameManager>("GameManager", canvas);
        var game = Ui.Node("gameParent", canvas, 0, 0, 720, 1280).transform;
        gm.boardParent = (RectTransform)Ui.Node("boardParent", game, 0, 60, 720, 800).transform;
        gm.blockParent = (RectTransform)Ui.Node("blockParent", game, 0, -470, 720, 200).transform;
        gm.animBlock = Ui.Anim(gm.blockParent.gameObject);

        gm.animGameUI = Ui.Anim(Ui.Node("GameUI", canvas, 0, 0, 720, 1280));
        var ui = gm.animGameUI.transform;
        gm.imgMissionFrame = Ui.Img("imgMissionFrame", ui, -150, 540, 400, 120);
        gm.missionParent = (RectTransform)Ui.Node("missionParent", ui, -150, 540, 400, 120).transform;
        gm.imgMoveFrame = Ui.Img("imgMoveFrame", ui, 250, 540, 160, 120);
        gm.txtMoveCount = Ui.Label("txtMoveCount", ui, "", 250, 540);
        gm.imgMissionFrame.color = gm.imgMoveFrame.color = new Color(1f, 1f, 1f, 0f);

        gm.uiTutorial = NoTouch(Ui.Img("uiTutorial", canvas, 0, 0, 720, 1280, false));
        gm.animTutorial = Ui.Anim(gm.uiTutorial);
        gm.touchLockBottom = Ui.Img("touchLockBottom", canvas, 0, -470, 720, 340, false).gameObject;
        gm.touchLockAll = Ui.Img("touchLockAll", canvas, 0, 0, 720, 1280, false).gameObject;
        gm.uiPopup = (RectTransform)Ui.Node("uiPopup", canvas, 0, 0, 720, 1280).transform;

        var clear = Ui.Add<StageClearPopup>("popupClear", gm.uiPopup, 0, 0, 720, 1280, false);
        clear.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        clear.anim = Ui.Anim(clear.gameObject);
        clear.txtLevel = Ui.Label("txtLevel", clear.transform, "", 0, 300);
        Buttons(clear, "Next", "StageList", "Share");
        gm.popupClear = clear.gameObject;
        return gm;
    }

    public static void Prefabs(PrefabPool pool)
    {
        var made = new Dictionary<string, GameObject>();
        GameObject Root(string field, string name, float w = 100, float h = 100)
        {
            return made[field] = Ui.Node(name, null, 0, 0, w, h);
        }
        // Popups are modal: their dimmed background takes the touches meant for what lies below.
        T Popup<T>(string field, string name, string title, string close = null, bool modal = true) where T : DGPopup
        {
            var popup = Root(field, name, 720, modal ? 1280 : 200).AddComponent<T>();
            if (modal) popup.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            if (title != null) Ui.Label("txtTitle", popup.transform, title, 0, 400).raycastTarget = modal;
            if (close != null) Ui.Btn(close, popup.transform, popup, "Close", null, 0, -400);
            return popup;
        }

        var board = Root("PREFAB_BOARD", "Board", 720, 800).AddComponent<Board>();
        board.cellParent = (RectTransform)Ui.Node("cellParent", board.transform, 0, 0, 720, 800).transform;
        var cell = Root("PREFAB_BOARD_CELL", "Cell", 105, 90).AddComponent<Cell>();
        // The cell's hexagon takes its touches (the editor finds the cell by the graphic hit); lines and obstacles do not.
        cell.gameObject.AddComponent<Image>().sprite = Ui.Art("Cell");
        cell.blockLines = Lines(cell.gameObject);
        // A block covers one cell's centre only (cells are 105 x 90 apart), so a drop finds one cell.
        var block = Root("PREFAB_BLOCK", "Block", 100, 86).AddComponent<Block>();
        block.rectTransform = (RectTransform)block.transform;
        block.blockLines = Lines(block.gameObject);
        block.touchArea = Ui.Img("touchArea", block.transform, 0, 0, 150, 150);
        for (int i = 1; i <= 3; i++)
        {
            var effect = Root("PREFAB_BLOCK_DESTROY_" + i, "Block Destroy " + i).AddComponent<BlockDestroyEffect>();
            effect.particle = effect.gameObject.AddComponent<ParticleSystem>();
        }
        Root("PREFAB_HAMMER", "Hammer");

        var mission = Root("PREFAB_MISSION_OBJECT", "Mission", 120, 80).AddComponent<MissionObject>();
        mission.imgMission = Ui.Img("imgMission", mission.transform, -20, 0, 60, 60);
        mission.txtCount = Ui.Label("txtCount", mission.transform, "", 30, 0);
        mission.completeMark = Ui.Img("completeMark", mission.transform, 30, 0, 40, 40, false).gameObject;
        foreach (var f in typeof(MissionObject).GetFields())
            if (f.FieldType == typeof(Sprite)) f.SetValue(mission, Ui.Art(f.Name));

        Ui.Anim(Kids(Root("PREFAB_OBSTACLE_ZOMBIE", "Zombie"), "Image - Zombie"));
        Kids(Root("PREFAB_OBSTACLE_ZOMBIE_SPREAD", "Zombie Spread"), "Spread/Zombie - 1");
        Root("PREFAB_OBSTACLE_ZOMBIE_FREEZER", "Zombie Freezer");
        Root("PREFAB_OBSTACLE_FLAT", "Flat");
        Kids(Root("PREFAB_OBSTACLE_SPREAD", "Road"), "Par - Idle", "!Par - Find");
        Kids(Root("PREFAB_OBSTACLE_COLOR_JAIL", "Color Jail"), "Image - Jail Count");
        Ui.Anim(Kids(Root("PREFAB_OBSTACLE_PRINCESS_JAIL", "Princess Jail"), "Door/GameObject/Num"));
        Kids(Root("PREFAB_OBSTACLE_CRYSTAL", "Crystal"), "Image - Obstacle");
        // Child 0 flashes on each hit, child 1 holds the six pieces shown one by one.
        Kids(Root("PREFAB_OBSTACLE_RAINBOW", "Rainbow"), "RainBow Effect", "!Pieces/1", "!Pieces/2", "!Pieces/3", "!Pieces/4", "!Pieces/5", "!Pieces/6");
        Root("PREFAB_OBSTACLE_LOCKED", "Locked");
        Ui.Anim(Kids(Root("PREFAB_OBSTACLE_PRINCESS", "Princess"), "Control/Walk"));
        Ui.Anim(Root("PREFAB_OBSTACLE_CASTLE", "Castle"));
        Root("PREFAB_OBSTACLE_FREEZE", "Freeze");
        Kids(Root("PREFAB_OBSTACLE_ROPE", "Rope"), "Image - Zombie");
        foreach (var p in new[] { "FAIL", "DESTROY_ICE", "DESTROY_ZOMBIE_ARMOR", "DESTROY_RAINBOW", "DESTROY_JAIL", "DESTROY_CRYSTAL", "DESTROY_FLAT",
            "BEAM", "BEAM_TRAIL", "CASTLE_FIRE", "DESTROY_FREEZE", "DESTROY_ROPE" })
        {
            var particle = Root("PREFAB_PARTICLE_" + p, "Particle " + p).AddComponent<ParticleSystem>();
            if (p == "BEAM") Ui.Node("FireBlue", particle.transform).AddComponent<ParticleSystemRenderer>();
        }

        var missionPopup = Popup<MissionPopup>("PREFAB_POPUP_MISSION", "MissionPopup", null, "btnOk");
        missionPopup.anim = Ui.Anim(missionPopup.gameObject);
        missionPopup.txtLevel = Ui.Label("txtLevel", missionPopup.transform, "", 0, 400);
        missionPopup.grid = Ui.Add<GridLayoutGroup>("grid", missionPopup.transform, 0, 250, 500, 100);
        missionPopup.txtMission = new List<Text>();
        for (int i = 0; i < 5; i++) missionPopup.txtMission.Add(Ui.Label("txtMission", missionPopup.transform, "", 0, 100 - 50 * i, false));
        var combo = Popup<ComboPopup>("PREFAB_POPUP_COMBO", "ComboPopup", "Combo", null, false);
        combo.txtCombo = Ui.Label("txtCombo", combo.transform);
        Popup<CommonPopup>("PREFAB_POPUP_ITEM_HAMMER", "ItemHammerPopup", "Tap a cell to break its blocks.", "btnClose", false);
        Popup<CommonPopup>("PREFAB_POPUP_ITEM_REFRESH", "ItemRefreshPopup", "Tap OK for three new blocks.", "btnClose", false);
        foreach (var kind in new[] { "Hammer", "Refresh" })
        {
            var shop = Popup<ItemShopPopup>("PREFAB_POPUP_SHOP_" + kind.ToUpper(), "Shop" + kind + "Popup", kind + ": 1 for 50, 3 for 105, 9 for 270, 18 for 495 gems");
            shop.anim = Ui.Anim(shop.gameObject, "HEXA - Popup Close2@0.3=Close");
            Buttons(shop, kind + "1", kind + "3", kind + "9", kind + "18");
            Ui.Btn("btnClose", shop.transform, shop, "OnBackButtonPressed", null, 0, -400);
            Popup<CommonPopup>("PREFAB_POPUP_SHOP_" + kind.ToUpper() + "_OK", "Shop" + kind + "OkPopup", kind + " added!", "btnOk");
        }
        Buttons(Popup<PausePopup>("PREFAB_POPUP_PAUSE", "PausePopup", "Paused"), "Resume", "Retry", "Home");
        var failed = Popup<FailedPopup>("PREFAB_POPUP_STAGE_FAILED", "FailedPopup", "Level failed");
        failed.anim = Ui.Anim(failed.gameObject);
        failed.locBody = Ui.Label("txtBody", failed.transform, "", 0, 300).gameObject.AddComponent<Localize>();
        failed.locBody.mTerm = "Out_Of_Moves";
        Buttons(failed, "Zombie", "Retry", "StageList", "Share");
        failed.animZombie = Ui.Anim(failed.transform.Find("btnZombie").gameObject);
        var failedMove = Popup<FailedMovePopup>("PREFAB_POPUP_STAGE_FAILED_MOVE", "FailedMovePopup", "Out of moves! Five more moves for 20 gems?");
        failedMove.anim = Ui.Anim(failedMove.gameObject);
        Buttons(failedMove, "ExtraMove", "Close");
        foreach (int n in new[] { 1, 3, 5, 7, 8, 12, 15, 21, 36, 41, 51, 61, 251 })
            Popup<TutorialPopup>("PREFAB_POPUP_TUTORIAL_" + n, "TutorialPopup", "Tutorial " + n, "btnOk");

        foreach (var m in made) typeof(PrefabPool).GetField(m.Key).SetValue(pool, Ui.Prefab(m.Value));
    }

    /// <summary>The big, mid and small block lines of a cell or block, each with its hidden coloured image.</summary>
    static List<BlockLine> Lines(GameObject parent)
    {
        var lines = new List<BlockLine>();
        foreach (BlockLine.BlockLineType type in System.Enum.GetValues(typeof(BlockLine.BlockLineType)))
        {
            var line = NoTouch(Ui.Img(type.ToString(), parent.transform, 0, 0, 100, 86)).AddComponent<BlockLine>();
            line.lineType = type;
            line.parentObject = parent;
            line.imgBlock = Ui.Img("imgBlock", line.transform, 0, 0, 100, 86, false);
            line.imgBlock.raycastTarget = false;
            lines.Add(line);
        }
        return lines;
    }

    /// <summary>Image children by "a/b" path; a leading '!' leaves the last one inactive.</summary>
    static GameObject Kids(GameObject root, params string[] paths)
    {
        foreach (var path in paths)
        {
            var t = root.transform;
            foreach (var part in path.TrimStart('!').Split('/')) t = t.Find(part) ?? NoTouch(Ui.Img(part, t)).transform;
            t.gameObject.SetActive(path[0] != '!');
        }
        return root;
    }

    static GameObject NoTouch(Graphic graphic)
    {
        graphic.raycastTarget = false;
        return graphic.gameObject;
    }

    /// <summary>Buttons "btnX" calling the target's OnClickX, one below the other.</summary>
    static void Buttons(MonoBehaviour target, params string[] names)
    {
        for (int i = 0; i < names.Length; i++) Ui.Btn("btn" + names[i], target.transform, target, "OnClick" + names[i], null, 0, 100 - 100 * i);
    }
}
