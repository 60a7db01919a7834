/*
 * Each test builds a Stage with the BoardTest helpers and plays it. It then sets lines straight
 * onto cells with Line and runs the placement check with Check, so results follow from the board
 * rules rather than from dealt blocks. Cell state is read through C, lines through Lines, mission
 * counters through Count and zombies through Zombies. Where a rule needs a real move, popup or
 * key, the test drags dealt blocks, taps or presses escape instead. The later tests cover server
 * failures, stage JSON and edge cases of princesses and refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths the scenes rest on.</summary>
public class RuleTests : BoardTest
{
    [Fact]
    public void MatchesNeedThreeCellsInARowAndScoreByCombo()
    {
        // Colours 0 and 1 need 5 each so their counters can be read at the end; the locked cell 44
        // and the hidden cell 10 are there to break rows.
        var s = NewStage(Mission.Type.Color, (44, Stage.CellType.Locked), (10, Stage.CellType.Hidden));
        s.mission.colorTarget = new List<int> { 5, 5, 0 };
        Play(s);
        // All three slots of cell 3 in colour 1 clear on one check and score 300.
        foreach (int line in new[] { 0, 1, 2 }) Line(3, 1, line);
        Check(3);
        Assert.Equal(0, Lines(3));
        Assert.Equal(300, Data.playData.score);
        Line(5, 0, 0); Line(5, 0, 1); Line(5, 1, 2);
        Check(5);
        Assert.Equal(3, Lines(5));

        // Rows with a gap do not match: top-left to bottom-right 15 _ 30 37, top-right to bottom-left 19 _ 32 38, across 56 _ 58 59.
        foreach (int cell in new[] { 15, 30, 37, 19, 32, 38, 56, 58, 59 }) Line(cell, 0);
        Check(37);
        Check(38);
        Check(59);
        Assert.Equal(9, new[] { 15, 30, 37, 19, 32, 38, 56, 58, 59 }.Sum(Lines));
        // Cell 22 fills the gap in 15-22-30-37 and cell 25 the gap in 19-25-32-38, and each row
        // clears on its own check.
        Line(22, 0);
        Check(22);
        Line(25, 0);
        Check(25);
        Assert.Equal(0, new[] { 15, 22, 30, 37, 19, 25, 32, 38 }.Sum(Lines));
        // Cell 3 scored 300, then the first row scored 400 and the second, checked right after it,
        // scored 2 × 400, leaving combo at 2.
        Assert.Equal(300 + 400 + 2 * 400, Data.playData.score);
        Assert.Equal(2, Data.playData.combo);

        // A locked (44) or hidden (10) cell breaks a row.
        foreach (int cell in new[] { 42, 43, 45, 8, 9, 11 }) Line(cell, 0);
        Check(43);
        Check(9);
        Assert.Equal(6, new[] { 42, 43, 45, 8, 9, 11 }.Sum(Lines));
        Assert.Equal(0, Data.playData.combo);
        // Colour 1 lost the 3 lines of cell 3, so 5 - 3 = 2. Colour 0 cleared eight lines in the
        // two rows, and its counter stops at 0.
        Assert.Equal(new[] { 0, 2 }, new[] { Count(Mission.Type.Color, 0), Count(Mission.Type.Color, 1) });
        Assert.False(Data.playData.isCleared);
        AssertNoErrors();
    }

    [Fact]
    public void JailsCountDownAndFreeThePrincess()
    {
        var s = NewStage(Mission.Type.ColorJail | Mission.Type.Princess);
        AddJail(s, 30, 2);
        AddJail(s, 17, 1, true);
        Play(s);
        Wait(3f);
        for (int round = 1; round <= 2; round++)
        {
            // Each clear of the 29-30-31 row lowers the jail count on 30 by one.
            Line(30, 0, 1); Line(29, 0); Line(31, 0);
            Check(29);
            Assert.Equal(2 - round, C(30).JailCount);
            Wait(1.5f);
            // After round 1, cell 30 still holds one line; after round 2, with the jail gone, it
            // holds none.
            Assert.Equal(2 - round, Lines(30));
        }
        Assert.False(C(30).HasColorJail);
        Assert.Equal(new[] { 1, 1 }, new[] { Count(Mission.Type.ColorJail), Count(Mission.Type.Princess) });

        Line(17, 0, 1); Line(16, 0); Line(18, 0);
        Check(16);
        // Freeing the one-hit princess jail removes both the jail and the princess and ends both
        // counters. With no colour mission in the type, the level clears.
        Assert.False(C(17).HasColorJail || C(17).HasPrincess);
        Assert.Equal(new[] { 0, 0 }, new[] { Count(Mission.Type.ColorJail), Count(Mission.Type.Princess) });
        Assert.True(Data.playData.isCleared);
        AssertNoErrors();
    }

    [Fact]
    public void CrystalAndFreezeBreakNextToAMatchAndTheThawedLineClears()
    {
        var s = NewStage(Mission.Type.Color, (22, Stage.CellType.Crystal), (14, Stage.CellType.Crystal),
            (23, Stage.CellType.Freeze), (38, Stage.CellType.Freeze));
        AddZombie(s, 38, 1);
        AddLines(s, 1, 8, 16, 23);
        AddLines(s, 0, 29, 30, 31);
        Play(s);
        // The frozen cell 23 holds back the 8-16-23 row, so all three lines stay.
        Check(16);
        Assert.Equal(3, Lines(8) + Lines(16) + Lines(23));
        Check(30);
        // The 29-30-31 clear breaks the crystal on 22 and thaws 23 and 38. Cell 14 is not hit, and
        // the zombie stays on 38.
        Assert.False(C(22).HasCrystal || C(23).IsFrozen || C(38).IsFrozen);
        Assert.True(C(14).HasCrystal && C(38).HasZombie);
        Wait(0.5f);
        Assert.Equal(0, Lines(8) + Lines(16) + Lines(23));
        Assert.Equal(1, Zombies());
        AssertNoErrors();
    }

    [Fact]
    public void RainbowClearsZombiesAndFreezeOnItsSixthHit()
    {
        var s = NewStage(Mission.Type.Color, (28, Stage.CellType.Rainbow), (60, Stage.CellType.Rope), (62, Stage.CellType.Freeze));
        AddZombie(s, 60, 1);
        Play(s);
        C(28).RainbowCount = 4;
        for (int hit = 5; hit <= 6; hit++)
        {
            Line(29, 0); Line(30, 0); Line(31, 0);
            Check(30);
            // The fifth hit leaves the rainbow, the rope on 60 and the ice on 62; the sixth hit
            // removes all three.
            Assert.Equal(new[] { hit == 5, hit == 5, hit == 5 }, new[] { C(28).HasRainbow, C(60).HasRope, C(62).IsFrozen });
        }
        Assert.True(C(60).HasZombie);
        Assert.Equal(1, Zombies());
        AssertNoErrors();
    }

    [Fact]
    public void ZombiesSpreadOnlyWhenNoneWasHitAndLoseTheirRopeFirst()
    {
        var s = NewStage(Mission.Type.Zombie, (30, Stage.CellType.Rope));
        AddZombie(s, 30, 2);
        AddZombie(s, 60, 1);
        Play(s);
        // A clear at 0-1-2 touches no zombie, so one spreads: 2 → 3 zombies, and the counter reads
        // 3.
        Line(0, 0); Line(1, 0); Line(2, 0);
        Check(1);
        Assert.Equal(3, Zombies());
        Assert.Equal(3, Count(Mission.Type.Zombie));
        Assert.DoesNotContain(C(30).GetAroundCells(false), c => c.HasZombie);
        foreach (int hp in new[] { 2, 1, 0 })
        {
            Line(22, 0); Line(23, 0); Line(24, 0);
            Check(23);
            Assert.False(C(30).HasRope);
            Assert.Equal(hp, C(30).GetZombieHP());
            Assert.Equal(hp > 0 ? 3 : 2, Zombies());
        }
        Assert.Equal(2, Count(Mission.Type.Zombie));
        // A lone line checked on 0 clears nothing and hits no zombie, so one spreads again: 2 → 3.
        Line(0, 0);
        Check(0);
        Assert.Equal(3, Zombies());
        AssertNoErrors();
    }

    [Fact]
    public void FlatFiresAlongTheLineWithAZombie()
    {
        var s = NewStage(Mission.Type.Color, (30, Stage.CellType.Flat), (60, Stage.CellType.Crystal));
        AddZombie(s, 45, 2);
        AddLines(s, 1, 37, 52, 33);
        AddLines(s, 0, 29, 30, 31);
        Play(s);
        Check(30);
        // The clear fires the flat: the crystal on 60 goes and the zombie on 45 loses one HP, 2 →
        // 1.
        Assert.False(C(30).HasFlat || C(60).HasCrystal);
        Assert.Equal(1, C(45).GetZombieHP());
        Assert.Equal(1, Zombies());
        Line(52, 2); // placed before the fire reaches it
        Wait(2.5f);
        Assert.Equal(new[] { 0, 1, 1 }, new[] { Lines(37), Lines(52), Lines(33) });
        Assert.True(C(52).blockLines[2].imgBlock.gameObject.activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void PrincessesWalkTheRoadToTheCastleOnlyWhenItIsClear()
    {
        var s = NewStage(Mission.Type.Castle | Mission.Type.Color, (42, Stage.CellType.Princess), (43, Stage.CellType.Road),
            (44, Stage.CellType.Road | Stage.CellType.Crystal), (45, Stage.CellType.Road), (46, Stage.CellType.Castle), (3, Stage.CellType.Castle));
        AddJail(s, 2, 1, true);
        Play(s);
        Assert.Equal(2, Count(Mission.Type.Castle));
        Wait(3f);
        Line(0, 0); Line(1, 0); Line(2, 0, 1);
        Check(1);
        Assert.False(C(2).HasColorJail);
        // Freeing the jail on 2 lowers the castle counter from 2 to 1. The princess on 42 stays,
        // because the crystal on road cell 44 is still there.
        Assert.True(C(42).HasPrincess);
        Assert.Equal(1, Count(Mission.Type.Castle));
        Line(36, 0); Line(37, 0); Line(38, 0);
        Check(37);
        // Clearing 36-37-38 breaks that crystal, so she reaches the castle and the counter drops
        // to 0.
        Assert.False(C(42).HasPrincess || C(44).HasCrystal);
        Assert.Equal(0, Count(Mission.Type.Castle));
        Wait(3f);
        Assert.Equal("HEXA - Castle Close", Find("Cell 46/Castle(Clone)").GetComponent<Animator>().GetState());
        Assert.False(Data.playData.isCleared);
        AssertNoErrors();
    }

    [Fact]
    public void ZombiesFillingTheBoardEndTheLevel()
    {
        var s = NewStage(Mission.Type.Zombie);
        // A zombie on every shown cell from 1 to 62 leaves only cell 0 open.
        for (int i = 1; i < 63; i++) if (!s.HasType(i, Stage.CellType.Hidden)) AddZombie(s, i, 1);
        Play(s);
        Drag(0);
        Assert.True(C(0).HasZombie);
        Assert.Equal(59, Count(Mission.Type.Zombie));
        Assert.Equal("No more place for your blocks!", Text("FailedPopup(Clone)/txtBody"));
        AssertNoErrors();
    }

    [Fact]
    public void TheLastMoveMayClearAndExtraMovesNeedTwentyGems()
    {
        var s = NewStage(Mission.Type.Color);
        s.mission.colorTarget = new List<int> { 0, 3, 0 };
        s.move = 2;
        AddLines(s, 1, 29, 31);
        Play(s);
        Drag(44);
        // Move one places the red block on 44. Move two places the blue one on 30, completing
        // 29-30-31 for the 3 blue lines, so the last move clears the level and no failed-move
        // popup shows.
        Drag(30);
        Assert.True(Data.playData.isCleared);
        Assert.Null(Find("FailedMovePopup(Clone)"));

        Play(NewStage(Mission.Type.Color));
        Data.user.GemCount = 19;
        // With 29 of the 30 moves spent, one drag leaves 0 and brings up the failed-move popup.
        Data.playData.moved = 29;
        Drag(44);
        // An extra move costs 20 gems; with 19, the shop opens over the popup and nothing is
        // taken.
        Do("tap btnExtraMove");
        Assert.NotNull(Find("ShopPopup(Clone)"));
        Assert.NotNull(Find("FailedMovePopup(Clone)"));
        Assert.Equal("0", Text("txtMoveCount"));
        Assert.Equal(19, Data.user.GemCount);
        AssertNoErrors();
    }

    [Fact]
    public void HammerBreaksOnlyWhatACellHolds()
    {
        var s = NewStage(Mission.Type.Zombie, (10, Stage.CellType.Rainbow));
        AddZombie(s, 30, 2);
        AddZombie(s, 60, 1);
        Play(s);
        Do("tap btnHammer");
        // The hammer does nothing on empty cell 20 or on the rainbow on 10: the popup stays open
        // and the count stays 3.
        Do("tap \"Cell 20\"");
        Do("tap \"Cell 10\"");
        Assert.NotNull(Find("ItemHammerPopup(Clone)"));
        Assert.Equal(3, Data.user.HammerCount);
        Do("tap \"Cell 30\"");
        Wait(2f);
        Assert.Null(Find("ItemHammerPopup(Clone)"));
        Assert.Equal(2, Data.user.HammerCount);
        Assert.Equal(1, C(30).GetZombieHP());
        Assert.Equal(2, Zombies());
        AssertNoErrors();
    }

    [Fact]
    public void BackKeyGoesToTheNewestShownPopup()
    {
        Play(2);
        Drag(3);
        Drag(16);
        Assert.Equal(1, DGPopup.GetPopupCount());
        // Escape neither closes the combo popup nor opens pause; the combo popup closes by itself
        // within a second.
        Do("key escape");
        Assert.NotNull(Find("ComboPopup(Clone)"));
        Assert.Null(Find("PausePopup(Clone)"));
        Wait(1f);
        Assert.Equal(0, DGPopup.GetPopupCount());
        Do("key escape");
        Assert.NotNull(DGPopup.FindPopup<PausePopup>());
        Do("key escape");
        // Every mission counter is set to 0 except colour 2's, which is set to 3, before the green
        // block, the third dealt, goes on 11. Three seconds later one popup is open.
        foreach (var mission in Game.missions) mission.count = mission.colorGroup == 2 ? 3 : 0;
        Drag(11);
        Wait(3f);
        Assert.Equal(1, DGPopup.GetPopupCount());
        Do("key escape");
        Assert.Equal(0, DGPopup.GetPopupCount());
        Wait(2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        AssertNoErrors();
    }

    [Fact]
    public void ServerRequestsWithoutAnAnswerCallBackNullOnce()
    {
        StartAtMain();
        var answers = new List<WWW>();
        var form = new WWWForm();
        form.AddField("params", DGCipher.EncryptParam("{}"));
        Host.Run(() => DGWWW.Instance.POST(Url + "/nope", form, answers.Add, 10f));
        Wait(0.1f);
        Assert.True(Printed("DGWWW error: " + Url + "/nope 404"));

        string slow = DeadUrl();
        var listener = new HttpListener();
        listener.Prefixes.Add(slow + "/");
        listener.Start();
        // The listener holds the request for 300 ms, longer than the 0 timeout, so the client
        // gives up first.
        listener.BeginGetContext(r => { try { var ctx = listener.EndGetContext(r); Thread.Sleep(300); ctx.Response.Close(); } catch (System.Exception) { } }, null);
        Host.Run(() => DGWWW.Instance.POST(slow + "/slow", form, answers.Add, 0f));
        Wait(0.5f);
        listener.Close();
        Assert.True(Printed("DGWWW timeout: " + slow + "/slow"));
        Assert.Equal(new WWW[] { null, null }, answers);

        // A paid purchase the server cannot confirm grants nothing.
        Do("tap btnShop");
        Define.ServerUrl = DeadUrl();
        BillingClient.Paid = true;
        Do("tap objGem5");
        Wait(0.5f);
        Assert.True(Printed("DGWWW error: " + Define.ServerUrl + "/iap/verify_receipt"));
        Assert.Equal(100, Data.user.GemCount);
        Assert.NotNull(Find("ShopPopup(Clone)"));
        AssertNoErrors();
    }

    [Fact]
    public void StageJsonRoundTripsBetweenEditorAndGame()
    {
        var s = NewStage(Mission.Type.Castle | Mission.Type.Zombie | Mission.Type.Color, (5, Stage.CellType.Princess), (6, Stage.CellType.Castle),
            (20, Stage.CellType.Road | Stage.CellType.Crystal), (30, Stage.CellType.Rope));
        AddZombie(s, 30, 2);
        AddJail(s, 40, 4, true);
        AddLines(s, 2, 50);
        s.move = 17;
        string json = JsonUtility.ToJson(s);
        var loaded = JsonUtility.FromJson<Stage>(new JSONObject(json).ToString());
        Assert.Equal(json, JsonUtility.ToJson(loaded));
        Play(loaded);
        Assert.True(C(5).HasPrincess && C(6).HasCastle && C(20).HasCrystal && C(20).HasRoad && C(30).HasRope && C(40).HasJailPrincess);
        Assert.Equal(new[] { 2, 4, 1 }, new[] { C(30).GetZombieHP(), C(40).JailCount, Lines(50) });
        Assert.Equal("17", Text("txtMoveCount"));
    }

    [Fact]
    public void CastleRoadEndsAtTheCastle()
    {
        // Castle left of the princess, a dead-end road right of her.
        var s = NewStage(Mission.Type.Castle | Mission.Type.Color, (0, Stage.CellType.Castle), (1, Stage.CellType.Princess), (2, Stage.CellType.Road));
        Play(s);
        // A check on 40, away from them, is enough for the princess to step onto the castle beside
        // her.
        Check(40);
        Wait(3f);
        Assert.Equal(0, Count(Mission.Type.Castle));
        Assert.Equal("HEXA - Castle Close", Find("Cell 0/Castle(Clone)").GetComponent<Animator>().GetState());
    }

    [Fact]
    public void RefreshIsFreeAtLevelFifteen()
    {
        Play(15, () => Data.user.RefreshCount = 0);
        var dealt = Find("blockParent").GetComponentsInChildren<Block>();
        Do("tap btnRefresh");
        Do("tap itemRefreshOk");
        Assert.Null(Find("ShopRefreshPopup(Clone)"));
        // None of the blocks dealt before the tap are left after the refresh, and RefreshCount
        // stays 0.
        Assert.Empty(Find("blockParent").GetComponentsInChildren<Block>().Intersect(dealt));
        Assert.Equal(0, Data.user.RefreshCount);
    }

    [Fact]
    public void NeighbouringBlockedPrincessesWait()
    {
        // Two princesses sit side by side with a castle on 6 and no road, and neither moves after
        // a check.
        Play(NewStage(Mission.Type.Castle, (0, Stage.CellType.Princess), (1, Stage.CellType.Princess), (6, Stage.CellType.Castle)));
        Check(40);
        Assert.True(C(0).HasPrincess && C(1).HasPrincess);
    }
}
