// Scene_Editor as the level editor scene would hold it: EditorUI on its canvas with the stage list
// (MapEditorScroll of EditorStageButton cells), the editor and menu panels, the End button, the name
// popup, and the GameManager for the play-test. The board lies between the top and bottom bars.
using System.Collections.Generic;
using frame8.ScrollRectItemsAdapter.Util.GridView;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the level editor's objects in code on a 720 by 1280 canvas and fills EditorUI's fields
/// with the labels, panels, toggles, buttons and input fields it creates. Buttons, toggles and
/// fields are linked to EditorUI handlers by method name. The stage list's cell is built once and
/// handed to the grid scroll through Ui.Prefab. The seven colour targets, the five mission toggles
/// and the fourteen design tools are placed by index, with the tools in rows of five.
/// </summary>
static class EditorBuilder
{
    public static void Build()
    {
        var canvas = Ui.Add<Canvas>("Canvas", null, 0, 0, 720, 1280).transform;
        var ui = canvas.gameObject.AddComponent<EditorUI>();
        var gm = GameBuilder.BuildGameManager(canvas);
        ui.txtLevelA = Ui.Label("txtLevelA", gm.animGameUI.transform, "", 0, 610);
        ui.txtLevelB = Ui.Label("txtLevelB", gm.animGameUI.transform, "", 0, 470);

        ui.uiStage = (RectTransform)Ui.Node("uiStage", canvas, 0, 0, 720, 1280, false).transform;
        var scroll = Ui.Add<MapEditorScroll>("Scroll", ui.uiStage, 0, -40, 720, 1100);
        var cell = Ui.Btn("StageButton", null, null, null);
        var stage = cell.gameObject.AddComponent<EditorStageButton>();
        cell.onClick.AddPersistentCall(stage, "OnClick");
        stage.button = cell;
        var views = Ui.Node("Views", cell.transform, 0, 0, 160, 80).transform;
        stage.txtLevel = Ui.Label("txtLevel", views, "", 0, 10);
        stage.txtCreator = Ui.Label("txtCreator", views, "", 0, -20);
        stage.anim = Ui.Img("anim", views, 60, 25, 30, 30, false).gameObject;
        stage.hards = new List<GameObject>();
        for (int i = 0; i < 7; i++) stage.hards.Add(Ui.Img("hard", views, i * 14 - 42, 32, 12, 12, false).gameObject);
        scroll._params = new GridParams { content = (RectTransform)Ui.Node("Content", scroll.transform, 0, 0, 720, 1100).transform, cellPrefab = Ui.Prefab(cell.gameObject) };

        // Top bar: mission toggles (menu and End above them); bottom bar: design tools and the stage's numbers.
        var editor = ui.uiEditor = (RectTransform)Ui.Node("uiEditor", canvas, 0, 0, 720, 1280, false).transform;
        Toggle Tgl(string name, string method, float x)
        {
            var toggle = Ui.Tgl(name, editor, ui, method, x, 530);
            toggle.image = toggle.gameObject.AddComponent<Image>();
            return toggle;
        }
        ui.missionToggles = new List<Toggle>();
        string[] missions = { "Color", "ColorJail", "Castle", "Zombie", "Princess" }, handlers = { "Color", "Jail", "Crystal", "Spread", "Princess" };
        for (int i = 0; i < missions.Length; i++) ui.missionToggles.Add(Tgl("tg" + missions[i], "OnToggleMission" + handlers[i], -330 + 60 * i));
        ui.tgJailPrincess = Tgl("tgJailPrincess", null, -30);
        ui.designTools = new List<Button>();
        string[] tools = { "hidden", "locked", "fixed", "crystal", "flat", "rainbow", "zombie1", "zombie2", "princess", "castle", "road", "rope", "freeze", "jail" };
        for (int i = 0; i < tools.Length; i++) ui.designTools.Add(Ui.Btn(tools[i], editor, ui, "OnClickDesignTool", i, -288 + 144 * (i % 5), -390 - 80 * (i / 5)));
        ui.targetColors = new List<GameObject>();
        ui.inputColors = new List<InputField>();
        for (int i = 0; i < 7; i++)
        {
            ui.targetColors.Add(Ui.Node("targetColor" + i, editor, -300 + 100 * i, -340, 90, 40, false));
            ui.inputColors.Add(Ui.Field("inputColor" + i, ui.targetColors[i].transform, ui, "OnColorTargetChanged", "0"));
        }
        ui.inputMove = Ui.Field("inputMove", editor, ui, "OnMoveCountChanged", "30", -270, -620);
        ui.inputColorMax = Ui.Field("inputColorMax", editor, ui, "OnColorMaxChanged", "3", -90, -620);
        ui.inputHard = Ui.Field("inputHard", editor, ui, "OnHardChanged", "7", 90, -620);
        ui.inputJail = Ui.Field("inputJail", editor, ui, "OnJailCountChanged", "5", 270, -620);

        var menu = ui.uiMenu = (RectTransform)Ui.Node("uiMenu", canvas, 0, 0, 720, 1280, false).transform;
        string[] menus = { "New", "Save", "Load", "Play" };
        for (int i = 0; i < menus.Length; i++) Ui.Btn("btn" + menus[i], menu, ui, "OnClick" + menus[i], null, -288 + 144 * i, 600);
        ui.btnPlay = menu.Find("btnPlay").gameObject;
        ui.txtLevel = Ui.Label("txtLevel", menu, "", 200, 530);
        Ui.Btn("btnEnd", canvas, ui, "OnClickEndPlay", null, 288, 600);
        ui.txtEditorMessage = Ui.Label("txtEditorMessage", canvas, "", 0, 490);
        ui.txtEditorMessage.raycastTarget = false;

        ui.popupName = Ui.Img("popupName", canvas, 0, 0, 720, 1280, false).gameObject;
        ui.popupName.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        Ui.Label("txtTitle", ui.popupName.transform, "Your name for the levels you make", 0, 200);
        ui.inputName = Ui.Field("inputName", ui.popupName.transform, null, null);
        Ui.Btn("btnSubmit", ui.popupName.transform, ui, "OnClickSubmitName", null, 0, -150);
    }
}
