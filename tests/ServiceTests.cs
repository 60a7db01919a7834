/*
 * BoardTest supplies the board helpers: NewStage and the Add methods fill a Stage, and C, Lines,
 * Count and Zombies read the result. Play(Stage) first plays level 2 through PlayerTest.Play, then
 * swaps in the stage and restarts through StartEditorGame so the board is rebuilt from it.
 * ServiceTests uses these helpers for a mixed obstacle board. It then drives analytics,
 * interstitial pacing and remote config by setting singleton fields and counting printed lines and
 * server requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>Plays a board built from stage data as the editor's play-test builds it, on level 2, whose
/// dealt blocks are one small line each: red, blue, green, in that order.</summary>
public abstract class BoardTest : PlayerTest
{
    protected static GameData Data { get { return GameData.Instance; } }
    protected static GameManager Game { get { return GameManager.Instance; } }
    protected static Cell C(int index) { return Data.board.cells[index]; }

    /// <summary>A new board with the given cell types; the colour mission (when asked) wants 99 of each colour.</summary>
    protected static Stage NewStage(Mission.Type mission, params (int index, Stage.CellType type)[] cells)
    {
        var stage = new Stage();
        stage.mission.type = mission;
        // 99 of each colour keeps a colour mission from finishing while a test runs.
        stage.mission.colorTarget = new List<int> { 99, 99, 99 };
        // Types are OR-ed into the cell's bits, so one cell can hold Road | Crystal.
        foreach (var c in cells) stage.cells[c.index] |= (int)c.type;
        return stage;
    }

    protected static void AddZombie(Stage stage, int index, int hp)
    {
        stage.cells[index] |= (int)Stage.CellType.Zombie;
        // Sets the cell bit and adds a list entry holding the HP; AddJail pairs its bit and entry
        // the same way.
        stage.zombie.Add(new Zombie { index = index, hp = hp });
    }

    protected static void AddJail(Stage stage, int index, int count, bool princess = false)
    {
        stage.cells[index] |= (int)Stage.CellType.ColorJail;
        stage.jail.Add(new Jail { index = index, count = count, isPrincess = princess });
    }

    /// <summary>Small lines of a colour placed on the board at its start.</summary>
    protected static void AddLines(Stage stage, int color, params int[] cells)
    {
        foreach (int i in cells) stage.tutorialCells.Add(new TutorialCell(i, -1, -1, color));
    }

    protected void Play(Stage stage)
    {
        // Level 2 is started first so that its dealt blocks are red, blue, green. The stage is
        // then swapped in and the board rebuilt, which brings up a fresh mission popup to close.
        Play(2);
        Data.currentStageData = stage;
        Host.Run(Game.StartEditorGame);
        Do("tap MissionPopup(Clone)/btnOk");
        Wait(1f);
    }

    protected void Drag(int cell)
    {
        Do("drag Block(Clone) \"Cell " + cell + "\"");
        Wait(0.3f);
    }

    /// <summary>Checks the cell as a placed block does.</summary>
    protected static void Check(int cell)
    {
        // Runs in the player as the check after a placement, so lines set by Line are matched as
        // if a block had been dropped.
        Host.Run(() => Game.CheckMatch(C(cell), true, GameManager.CheckType.Normal));
    }

    protected static void Line(int cell, int color, int line = 2)
    {
        C(cell).blockLines[line].ActiveLine(color, Color.white);
    }

    protected static int Lines(int cell) { return C(cell).blockLines.Count(l => l.isActiveBlock); }

    protected static int Count(Mission.Type type, int color = -1)
    {
        // Non-colour missions are matched with colour -1; First throws if the stage has no such
        // mission.
        return Game.missions.First(m => m.missionType == type && m.colorGroup == color).count;
    }

    protected static int Zombies() { return Data.board.cells.Count(c => c.HasZombie); }

    /// <summary>A loopback address nothing listens on.</summary>
    protected static string DeadUrl()
    {
        // Port 0 lets the system pick a free port, and stopping the listener at once leaves
        // nothing listening there.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port;
    }
}

/// <summary>Obstacles, analytics, interstitial pacing and remote config.</summary>
public class ServiceTests : BoardTest
{
    [Fact]
    public void ObstaclesAreBuiltAndActByTheRules()
    {
        var s = NewStage(Mission.Type.Zombie | Mission.Type.ColorJail | Mission.Type.Castle,
            (22, Stage.CellType.Crystal), (23, Stage.CellType.Freeze), (24, Stage.CellType.Locked), (28, Stage.CellType.Rainbow),
            (29, Stage.CellType.Flat), (48, Stage.CellType.Fixed), (0, Stage.CellType.Princess), (1, Stage.CellType.Road),
            (2, Stage.CellType.Road), (3, Stage.CellType.Castle), (36, Stage.CellType.Rope));
        AddZombie(s, 36, 2);
        AddZombie(s, 37, 2);
        AddJail(s, 32, 3);
        AddLines(s, 0, 29, 31);
        Play(s);
        Assert.Null(Find("Cell 13"));
        Assert.NotEqual(0, Lines(48));
        Assert.True(C(22).HasCrystal && C(23).IsFrozen && C(24).IsLocked && C(28).HasRainbow && C(29).HasFlat && C(36).HasRope);
        Assert.True(C(0).HasPrincess && C(1).HasRoad && C(3).HasCastle && C(32).HasColorJail && C(32).JailCount == 3);
        // Two zombies, one jail and one castle start the counters at 2, 1 and 1.
        Assert.Equal(new[] { 2, 1, 1 }, new[] { Count(Mission.Type.Zombie), Count(Mission.Type.ColorJail), Count(Mission.Type.Castle) });
        Line(32, 1, 1);

        // Red on 30 clears 29-30-31: its neighbours are hit once each, the flat on 29 fires at the roped zombie's line.
        Drag(30);
        Assert.Equal(0, Lines(29) + Lines(30) + Lines(31));
        Assert.False(C(22).HasCrystal || C(23).IsFrozen || C(29).HasFlat || C(36).HasRope);
        Assert.Equal(1, C(28).RainbowCount);
        Assert.Equal(3, C(32).JailCount);
        Assert.Equal(new[] { 1, 1 }, new[] { C(36).GetZombieHP(), C(37).GetZombieHP() });
        // The princess on 0 walks the road 1-2 into the castle on 3, which ends that counter.
        Assert.False(C(0).HasPrincess);
        Assert.Equal(0, Count(Mission.Type.Castle));
        Assert.Equal(2, Zombies());

        // Blue on the locked cell stays in hand; on a far cell it hits nothing, so a zombie spreads.
        Drag(24);
        // The refused drop on 24 costs no move, so the count stays at 30 - 1 = 29.
        Assert.Equal("29", Text("txtMoveCount"));
        Drag(46);
        Assert.Equal("28", Text("txtMoveCount"));
        // The far drop hit no zombie, so one spreads: 2 → 3.
        Assert.Equal(3, Zombies());
        Assert.Equal(3, Count(Mission.Type.Zombie));
        AssertNoErrors();
    }

    [Fact]
    public void AnalyticsReportOnlyAfterTheLaunchGaveAUserId()
    {
        Action report = () => Host.Run(() =>
        {
            DGAnalytics.Instance.LogLevel(5, 3, true);
            DGAnalytics.Instance.LogSpentCredits(5, "Hammer", 50);
            DGAnalytics.Instance.LogConsumeItem(5, "Refresh");
        });
        string dead = DeadUrl();
        // Booting against a dead port makes log_launch fail, so no user id arrives and the reports
        // are dropped.
        Player.Boot(Save, dead);
        Wait(0.5f);
        report();
        Wait(0.5f);
        Assert.True(Printed("DGWWW error: " + dead + "/analytics/log_launch"));
        Assert.False(Printed("/analytics/log_level") || Printed("/analytics/log_spent_credit") || Printed("/analytics/log_consume_item"));
        AssertNoErrors();

        Start();
        // The batch sent straight after this boot is dropped too: only log_launch is recorded.
        report();
        Wait(0.5f);
        Assert.Equal(new[] { "/analytics/log_launch" }, Server.Requests.Where(r => r.StartsWith("/analytics/")).Select(r => r.Split(' ')[0]));
        report();
        Wait(0.5f);
        // Once the launch has answered, each report carries userId 1.
        Assert.Contains("/analytics/log_level {\"userId\":1,\"level\":5,\"moveLeft\":3,\"isCleared\":true}", Server.Requests);
        Assert.Contains("/analytics/log_spent_credit {\"userId\":1,\"level\":5,\"item\":\"Hammer\",\"credit\":50}", Server.Requests);
        Assert.Contains("/analytics/log_consume_item {\"userId\":1,\"level\":5,\"item\":\"Refresh\"}", Server.Requests);
        Assert.Equal(4, Server.Requests.Count(r => r.StartsWith("/analytics/")));
    }

    [Fact]
    public void InterstitialsFollowTheRemotePacing()
    {
        StartAtMain();
        var config = FirebaseManager.Instance;
        Func<bool> ad = () =>
        {
            // Asks for an interstitial and returns the callback's result 2.5 s later; shown.Value
            // throws if no callback came.
            bool? shown = null;
            Host.Run(() => AdsManager.Instance.ShowInterstitialAds(ok => shown = ok));
            Wait(2.5f);
            return shown.Value;
        };
        config.ADS_LAUNCH_TIME_LIMIT = config.ADS_TIME_LIMIT = 0;
        Data.adPlayCount = 1;
        Data.user.Level = config.TUTORIAL_ADS_FREE_LEVEL;
        Assert.False(ad());
        Data.user.Level++;
        Assert.True(ad());
        // Straight after a shown ad, the next request is refused, even with both time limits at 0.
        Assert.False(ad());
        // Each later refusal comes from one setting at a time: a play count at its limit with a
        // one-hour time limit, then a one-hour launch limit, then the ads-free flag.
        Data.adPlayCount = config.ADS_PLAY_COUNT_LIMIT = 2;
        config.ADS_TIME_LIMIT = 3600;
        Assert.False(ad());
        config.ADS_TIME_LIMIT = 0;
        config.ADS_LAUNCH_TIME_LIMIT = 3600;
        Assert.False(ad());
        config.ADS_LAUNCH_TIME_LIMIT = 0;
        Data.IsAdsFree = true;
        Assert.False(ad());
        Data.IsAdsFree = false;
        Assert.True(ad());
        Assert.Equal(2, Host.Printed.Count(l => l.StartsWith("[ads] show interstitial")));
        AssertNoErrors();
    }

    [Fact]
    public void RemoteConfigDrivesTheReviewLevel()
    {
        // The file is written before boot, so the launch reads the review level from it.
        System.IO.File.WriteAllText(System.IO.Path.Combine(Save, "remote_config.json"), "{\"REVIEW_POPUP_LEVEL\": 2}");
        Play(2);
        Assert.Equal(2, FirebaseManager.Instance.REVIEW_POPUP_LEVEL);
        foreach (var mission in Game.missions) mission.count = mission.colorGroup == 0 ? 3 : 0;
        Drag(3);
        Wait(3.5f);
        Assert.NotNull(Find("ReviewPopup(Clone)"));
        // Showing the review popup saves the current review id.
        Assert.Equal(FirebaseManager.Instance.REVIEW_POPUP_ID, PlayerPrefs.GetInt(Define.KEY_REVIEWED_ID));
        AssertNoErrors();
    }
}
