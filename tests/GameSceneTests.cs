/*
 * Plays game levels from the main screen through the player's commands and checks the board, the
 * counters, the popups, the saved prefs, the server requests and the printed log lines. Drag
 * places the first block in the tray on a cell and waits, and Lines counts the block lines a cell
 * shows. Several tests write playData or user counts directly to reach an edge quickly, for
 * example setting moved so only a few moves remain. Each test ends by checking that no errors were
 * logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The game scene, played from the main screen's start button.</summary>
public class GameSceneTests : PlayerTest
{
    static GameData Data { get { return GameData.Instance; } }

    /// <summary>
    /// Find resolves "Block(Clone)" to the first active block, which is the one dragged.
    /// </summary>
    void Drag(string cell)
    {
        Do("drag Block(Clone) \"" + cell + "\"");
        Wait(0.3f);
    }

    /// <summary>How many coloured lines the cell shows.</summary>
    int Lines(string cell)
    {
        return Find(cell).GetComponentsInChildren<Image>().Count(i => i.name == "imgBlock");
    }

    [Fact]
    public void BlocksPlacedInRowsClearAndNewOnesAreDealt()
    {
        // Level 2 deals small red, blue, green blocks; its board holds red in 2 and 4, blue in 15 and 17, green in 4 and 19.
        Play(2);
        // Three blocks are dealt; one move of 30 is spent and 300 points are scored.
        Assert.Equal(3, Find("blockParent").transform.childCount);
        Drag("Cell 3");
        Assert.Equal("29", Text("txtMoveCount"));
        Assert.Equal(300, Data.playData.score);
        // No wait here, so the combo label is read straight after the second placement.
        Do("drag Block(Clone) \"Cell 16\"");
        Assert.Equal("2", Text("txtCombo"));
        Wait(0.3f);
        Drag("Cell 11");
        Wait(2f);
        // After the rows clear the score reaches 1800, 27 moves remain and each mission counter
        // shows 3.
        Assert.Equal(1800, Data.playData.score);
        Assert.Equal("27", Text("txtMoveCount"));
        Assert.All(Find("missionParent").GetComponentsInChildren<Text>(), t => Assert.Equal("3", t.text));
        Assert.Equal(3, Find("blockParent").GetComponentsInChildren<Block>().Length);
        // With moved at 19, this drag makes 20, leaving 10 of 30; the counter changes colour, and
        // again at 5 left (moved 24 plus one).
        Data.playData.moved = 19;
        Drag("Cell 20");
        Assert.Equal(1, Lines("Cell 20"));
        Assert.Contains("txtMoveCount \"10\" #FFDF29FF", Do("show"));
        Data.playData.moved = 24;
        Drag("Cell 40");
        Assert.Contains("txtMoveCount \"5\" #FF2F00FF", Do("show"));
        // With five moves left, the animator plays shake states on layers 1 and 2 for the hammer
        // and refresh items.
        Assert.Contains("<1: HEXA - Item Hammer Shake> <2: HEXA - Item Refresh Shake>", Do("show"));
        AssertNoErrors();
    }

    [Fact]
    public void LevelOneTutorialTakesOnlyTheShownCellsAndClearsInThreeMoves()
    {
        Assert.True(Play(1));
        Wait(1.5f);
        Assert.Equal("Tutorial_1_1", Find("uiTutorial").GetComponent<Animator>().GetState());
        // Each pair is one drag to a cell the tutorial does not show, which must not spend a move,
        // then one to the shown cell; three real moves take 30 to 27.
        foreach (var step in new[] { "Cell 0,Cell 10", "Cell 31,Cell 30", "Cell 20,Cell 33" })
        {
            string moves = Text("txtMoveCount");
            Drag(step.Split(',')[0]);
            Assert.Equal(moves, Text("txtMoveCount"));
            Drag(step.Split(',')[1]);
        }
        Assert.Equal("27", Text("txtMoveCount"));
        Assert.True(Data.playData.isCleared);
        Assert.Equal(2, PlayerPrefs.GetInt(Define.LEVEL));
        AssertNoErrors();
    }

    [Fact]
    public void ClearingSavesAndReportsThenNextGoesHomeThroughTheAd()
    {
        Play(10);
        // Colour group 0 needs 3 and the rest need 0, so one drag on Cell 9 clears level 10.
        foreach (var mission in GameManager.Instance.missions) mission.count = mission.colorGroup == 0 ? 3 : 0;
        Drag("Cell 9");
        Assert.Equal(11, PlayerPrefs.GetInt(Define.LEVEL));
        Assert.Equal(400, PlayerPrefs.GetInt("Score_10"));
        Assert.True(Printed("[playgames] report score " + Define.LEADER_BOARD_LEVEL + " 10"));
        Assert.True(Printed("[playgames] report progress " + Define.ACHIEVEMENT_LEVEL_10 + " 100"));
        // The clear popup appears only after a delay, hence the 2.5 second wait.
        Assert.Null(Find("popupClear"));
        Wait(2.5f);
        Assert.Contains("Clear!", Text("popupClear/txtLevel"));
        // Zeroing these limits lets the interstitial show when Next is tapped.
        FirebaseManager.Instance.TUTORIAL_ADS_FREE_LEVEL = FirebaseManager.Instance.ADS_LAUNCH_TIME_LIMIT = FirebaseManager.Instance.ADS_TIME_LIMIT = 0;
        Do("tap btnNext");
        Wait(4f);
        Assert.Contains(Server.Requests, r => r.StartsWith("/analytics/log_level {\"userId\":1,\"level\":10,"));
        Assert.True(Printed("[ads] show interstitial " + Define.AdMobInterstitialKey + ": closed"));
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        AssertNoErrors();
    }

    [Fact]
    public void NoPlaceOrNoMovesFailTheLevel()
    {
        Play(2);
        // Every visible cell except 20 is filled, so once a block goes on 20 nothing else fits.
        foreach (var cell in Data.board.cells.Where(c => !c.IsHidden && c.Index != 20))
            foreach (var line in cell.blockLines) line.ActiveLine(10 + cell.Index, Color.black);
        Drag("Cell 20");
        Assert.Equal("No more place for your blocks!", Text("FailedPopup(Clone)/txtBody"));
        for (int i = 0; i < 10; i++) Do("tap btnZombie");
        Assert.Equal(101, Data.user.GemCount);
        Do("tap EarnItemPopup(Clone)/btnClose");
        // Retry brings the move count back to 30.
        Do("tap FailedPopup(Clone)/btnRetry");
        Wait(0.5f);
        Assert.Null(Find("FailedPopup(Clone)"));
        Assert.Equal("30", Text("txtMoveCount"));
        Do("tap MissionPopup(Clone)/btnOk");
        Wait(1f);
        // Moved 29 makes this drag the last move; buying an extra move gives 5 more for 20 gems,
        // taking 101 down to 81.
        Data.playData.moved = 29;
        Drag("Cell 20");
        Do("tap btnExtraMove");
        Wait(2f);
        Assert.Equal("5", Text("txtMoveCount"));
        Assert.Equal(81, Data.user.GemCount);
        // 34 plus this drag uses all 35 moves, so closing the move offer leaves the out-of-moves
        // failure.
        Data.playData.moved = 34;
        Drag("Cell 40");
        Do("tap FailedMovePopup(Clone)/btnClose");
        Assert.Equal("Out of moves!", Text("FailedPopup(Clone)/txtBody"));
        Do("tap btnStageList");
        Wait(2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        AssertNoErrors();
    }

    [Fact]
    public void HammerAndRefreshItemsAndTheirShops()
    {
        // Both item counts start at 0.
        Play(7, () => Data.user.HammerCount = Data.user.RefreshCount = 0);
        Drag("Cell 24");
        Assert.NotEqual(0, Lines("Cell 24"));
        Do("tap btnHammer");
        Do("tap \"Cell 24\"");
        Wait(2f);
        Assert.Equal(0, Lines("Cell 24"));
        Assert.Equal(0, Data.user.HammerCount);
        Do("tap btnRefresh");
        // Buying one refresh leaves 50 gems and a count of 1.
        Do("tap btnRefresh1");
        Assert.Equal(50, Data.user.GemCount);
        Assert.Equal("1", Text("txtRefreshCount"));
        Do("tap ShopRefreshOkPopup(Clone)/btnOk");
        Wait(0.5f);
        var old = Find("blockParent").GetComponentsInChildren<Block>();
        Do("tap btnRefresh");
        Do("tap itemRefreshOk");
        // After a refresh, none of the old blocks remain in the tray.
        Assert.Empty(Find("blockParent").GetComponentsInChildren<Block>().Intersect(old));
        Assert.Equal(0, Data.user.RefreshCount);
        Wait(0.5f);
        Do("tap btnRefresh");
        Do("tap btnRefresh3");
        Assert.NotNull(Find("ShopPopup(Clone)"));
        AssertNoErrors();
    }

    [Fact]
    public void PauseResumesRetriesAndGoesHome()
    {
        Play(2);
        Do("tap btnPause");
        Do("tap btnResume");
        Assert.Null(Find("PausePopup(Clone)"));
        Drag("Cell 20");
        Assert.Equal("29", Text("txtMoveCount"));
        Do("tap btnPause");
        // Retry restarts at 30 moves and shows the mission popup again.
        Do("tap btnRetry");
        Assert.Equal("30", Text("txtMoveCount"));
        Assert.NotNull(Find("MissionPopup(Clone)"));
        Assert.Null(Find("PausePopup(Clone)"));
        Do("tap MissionPopup(Clone)/btnOk");
        Do("tap btnPause");
        Do("tap btnHome");
        Wait(2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        AssertNoErrors();
    }

    [Fact]
    public void EscapeClosesTheNewestPopupElsePauses()
    {
        // The mission popup is kept open, so the first Escape closes it, the second opens the
        // pause popup and the third closes it.
        Play(2, keepPopups: true);
        Do("key escape");
        Assert.Null(Find("MissionPopup(Clone)"));
        Assert.Equal(3, Find("blockParent").transform.childCount);
        Do("key escape");
        Assert.NotNull(Find("PausePopup(Clone)"));
        Do("key escape");
        Assert.Null(Find("PausePopup(Clone)"));
        AssertNoErrors();
    }
}
