/*
 * Boots with a pending level-up and checks, in turn, the frame-driven pieces the scenes hold: drag
 * threshold, door sound, chest sparkles, background scroll, counting gem text and frame timing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PartsTests : PlayerTest
{
    [Fact]
    public void SmallPartsTheScenesHoldRunOnFrames()
    {
        Start();
        PlayerPrefs.SetInt(Define.LEVEL, 10);
        GameData.Instance.isLevelUp = true;
        Wait(2f);
        Assert.Contains("EventSystem drag threshold 62", Do("show"));
        Assert.True(Printed("[audio] play Door Close"));
        Wait(1.5f);
        Assert.NotNull(Find("giftParticle/Chest Sparkles(Clone)"));

        var loop = Find("imgBackground").GetComponent<OffsetLoop>();
        float offset = loop.material.mainTextureOffset.y;
        Wait(0.25f);
        // The offset climbs 0.25 per 0.25 s wait and wraps at 1, so 0.90 becomes 0.15.
        Assert.Contains(string.Format("imgBackground texture offset (0.00, {0:0.00})", (offset + 0.25f) % 1f), Do("show"));

        GameData.Instance.user.GemCount = 400;
        MainScene.Instance.RefreshText(true, 0);
        Wait(0.5f);
        // Half a second into the count from 100 up to 400, the shown value lies strictly between
        // the two.
        Assert.InRange(int.Parse(Text("txtGemCount").Replace(" ", "")), 101, 399);
        Wait(1f);
        Assert.Equal("400", Text("txtGemCount"));

        Do("tap btnStart");
        Assert.True(Printed("[audio] play Button"));
        Wait(5f);
        Assert.Contains("16.7 ms (60 fps)", Do("show"));
        AssertNoErrors();
    }
}
