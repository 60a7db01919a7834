/*
 * Drives the level editor through the player's command strings as a user would, and checks what
 * the screens show, the stage data in GameData and the requests the game server received. Tap
 * quotes a path and waits, Saved decodes the newest save request, and Marks counts the difficulty
 * marks on a stage button. The single test runs one long sequence: name entry, stage list, every
 * cell tool, missions, save and reload, a play-test, the return to the main screen, and a
 * review-level play-test. Each step relies on the state the earlier steps left behind.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The level editor, from the main screen's editor button, against the game server stand-in.</summary>
public class EditorSceneTests : PlayerTest
{
    /// <summary>
    /// Read from GameData on each access, so it follows whichever stage is open after New or Load.
    /// </summary>
    static Stage Stage { get { return GameData.Instance.currentStageData; } }

    /// <summary>
    /// The quotes let names with spaces, such as "Cell 8", reach Player.Token as one token; it then
    /// waits the given seconds, half a second by default.
    /// </summary>
    void Tap(string path, float wait = 0.5f)
    {
        Do("tap \"" + path + "\"");
        Wait(wait);
    }

    /// <summary>What the server got in the last save: creator, difficulty and the stage.</summary>
    JObject Saved(out Stage stage)
    {
        // "/admin/save_stage " is 18 characters with its space, so Substring(18) leaves the JSON
        // body, and stageData inside it is Base64 of UTF-8 JSON that JsonUtility turns back into a
        // Stage. Last throws if no save was sent.
        var saved = JObject.Parse(Server.Requests.Last(r => r.StartsWith("/admin/save_stage ")).Substring(18));
        stage = JsonUtility.FromJson<Stage>(Encoding.UTF8.GetString(Convert.FromBase64String((string)saved["stageData"])));
        return saved;
    }

    /// <summary>
    /// The test expects this count to match the saved difficulty, 7 and then 3.
    /// </summary>
    int Marks(string button) { return Find(button + "/Views").GetComponentsInChildren<Transform>().Count(t => t.name == "hard"); }

    [Fact]
    public void NameListToolsMissionsSaveLoadPlayTestAndBack()
    {
        StartAtMain();
        Tap("btnEditor", 1f);
        Assert.Equal(Define.SCENE_EDITOR, Host.ActiveScene);
        // No stage view is shown until a creator name is submitted.
        Assert.Null(Find("uiStage"));
        Do("type inputName Ann");
        Tap("btnSubmit", 1f);
        // Button [1] is level 2, and with no creator saved yet its creator label reads "-".
        Assert.Equal(20, Find("Content").transform.childCount);
        Assert.Equal("2", Text("StageButton(Clone)[1]/Views/txtLevel"));
        Assert.Equal("-", Text("StageButton(Clone)[1]/Views/txtCreator"));
        Tap("StageButton(Clone)[1]", 1f);
        Assert.Equal("Level 2", Text("uiMenu/txtLevel"));
        Assert.Equal(63, Find("cellParent").transform.childCount);

        // Each tool on a cell: the cell shows it and the stage holds it (rope and freeze go on the zombies).
        Do("set tgJailPrincess on");
        Do("type inputJail 3");
        foreach (var tool in new[] { "hidden 0 Hidden", "locked 1 Locked", "fixed 2 Fixed", "crystal 3 Crystal", "flat 4 Flat", "rainbow 5 Rainbow", "zombie1 8 Zombie",
            "zombie2 9 Zombie", "princess 10 Princess", "castle 11 Castle", "road 12 Road", "rope 8 Rope", "freeze 9 Freeze", "jail 15 Princess Jail" })
        {
            // Each entry is "tool cell name": the tool button, the cell index, and the CellType
            // name, which is also the prefab shown as "Name(Clone)". "rope 8 Rope" taps rope, then
            // Cell 8, and expects CellType.Rope at 8 with a child "Rope(Clone)". The split limit
            // of 3 keeps "Princess Jail" whole, and jail is checked as ColorJail because its name
            // is not a CellType name.
            var t = tool.Split(' ', 3);
            Do("tap " + t[0]);
            Do("tap \"Cell " + t[1] + "\"");
            Assert.True(Stage.HasType(int.Parse(t[1]), t[0] == "jail" ? Stage.CellType.ColorJail : Enum.Parse<Stage.CellType>(t[2])), tool);
            Assert.True(t[0] == "hidden" || t[0] == "fixed" || Find("Cell " + t[1] + "/" + t[2] + "(Clone)") != null, tool);
        }
        // Hidden and fixed cells show no clone child, so they are checked here instead: the hidden
        // cell is drawn at alpha 0.2 and the fixed one holds a block image.
        Assert.Equal(0.2f, Find("Cell 0").GetComponent<CanvasGroup>().alpha);
        Assert.NotNull(Find("Cell 2").GetComponentsInChildren<Transform>().FirstOrDefault(c => c.name == "imgBlock"));
        // zombie1 on cell 8 gives hp 1 and zombie2 on cell 9 gives hp 2.
        Assert.Equal("8:1 9:2", string.Join(" ", Stage.zombie.Select(z => z.index + ":" + z.hp)));
        Assert.Equal("15:3:True", string.Join(" ", Stage.jail.Select(j => j.index + ":" + j.count + ":" + j.isPrincess)));
        // Hiding or locking a cell takes its zombie or jail off the stage.
        foreach (var tool in new[] { "hidden", "Cell 8", "locked", "Cell 15" }) Do("tap \"" + tool + "\"");
        Assert.Equal("9:2", string.Join(" ", Stage.zombie.Select(z => z.index + ":" + z.hp)));
        Assert.Empty(Stage.jail);

        // Colour target fields only appear once tgColor is on.
        Assert.Null(Find("targetColor0"));
        Tap("tgColor");
        Do("type inputColorMax 4");
        Do("type inputColor0 5");
        Do("type inputColor3 2");
        Do("type inputMove 25");
        Tap("tgZombie");
        // The two toggles combine as flags; colorTarget has four entries because inputColorMax is
        // 4, and entries 1 and 2 stay 0.
        Assert.Equal(Mission.Type.Color | Mission.Type.Zombie, Stage.mission.type);
        Assert.Equal(new[] { 5, 0, 0, 2 }, Stage.mission.colorTarget);
        Assert.Equal(25, Stage.move);
        Assert.Equal(4, Stage.colorMax);
        // Typed as 9, but the save is expected to carry 7.
        Do("type inputHard 9");

        Tap("btnSave", 1f);
        var saved = Saved(out var stage);
        Assert.Equal("Ann", (string)saved["creator"]);
        Assert.Equal(7, (int)saved["hard"]);
        Assert.Equal(7, stage.tutorialCells.Count);
        Assert.Equal(Stage.cells, stage.cells);
        // New clears the grid, so cell 1 loses its Locked child; Load brings back both the cells
        // and the mission toggles from the server.
        Tap("btnNew");
        Assert.Null(Find("Cell 1/Locked(Clone)"));
        Tap("btnLoad", 1f);
        Assert.NotNull(Find("Cell 1/Locked(Clone)"));
        Assert.True(Find("tgZombie").GetComponent<UnityEngine.UI.Toggle>().isOn);

        // Play-test with the game rules, then back to editing.
        Tap("btnPlay");
        Tap("MissionPopup(Clone)/btnOk", 1.5f);
        Assert.Null(Find("uiEditor"));
        Assert.Equal("25", Text("txtMoveCount"));
        // Placing one block spends one move, 25 to 24.
        Do("drag Block(Clone) \"Cell 20\"");
        Wait(0.5f);
        Assert.Equal("24", Text("txtMoveCount"));
        Tap("btnEnd", 1f);
        Assert.NotNull(Find("uiEditor"));
        Assert.NotNull(Find("Cell 1/Locked(Clone)"));

        // Back to the stage list and the main screen; the list now shows the creator and difficulty.
        Tap("btnEnd");
        // The second End leaves the stage list for the main screen; 2 seconds covers the scene
        // change.
        Tap("btnEnd", 2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        Tap("btnEditor", 1f);
        // The name popup does not return once a name has been given.
        Assert.Null(Find("popupName"));
        Assert.Equal("Ann", Text("StageButton(Clone)[1]/Views/txtCreator"));
        Assert.Equal(7, Marks("StageButton(Clone)[1]"));
        Tap("StageButton(Clone)[1]", 1f);
        Do("type inputHard 3");
        Tap("btnSave", 1f);
        Assert.Equal(3, (int)Saved(out stage)["hard"]);
        Tap("btnEnd");
        Assert.Equal(3, Marks("StageButton(Clone)[1]"));

        // Dragging the list up four rows shows level 20, a review level: its play-test clears with no review popup.
        Do("drag \"StageButton(Clone)[16]\" \"StageButton(Clone)[0]\"");
        Tap("StageButton(Clone)[3]", 1f);
        Assert.Equal("Level 20", Text("uiMenu/txtLevel"));
        Tap("tgColor");
        // Zeroing colour targets 0 to 2 lets a single placed block finish the mission.
        foreach (var i in new[] { 0, 1, 2 }) Do("type inputColor" + i + " 0");
        Tap("btnPlay");
        Tap("MissionPopup(Clone)/btnOk", 1.5f);
        Do("drag Block(Clone) \"Cell 20\"");
        Wait(4f);
        Assert.NotNull(Find("popupClear"));
        // Only lines printed after this point are searched, so the sound must come from the Next
        // tap; Printed is read under its lock.
        int printed = Host.Printed.Count;
        Do("tap btnNext");
        lock (Host.Printed) Assert.Contains("[audio] play Button delay 0 volume 1", Host.Printed.Skip(printed));
        AssertNoErrors();
    }
}
