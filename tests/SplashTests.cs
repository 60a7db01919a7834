/*
 * Drives two launches through the test harness. While the splash scene still shows, it checks the
 * logged service start-up, a token request and the stored launch counter, then checks the switch
 * to the main scene.
 */
using UnityEngine;
using Xunit;

public class SplashTests : PlayerTest
{
    [Fact]
    public void LaunchStartsServicesAndLoadsMainAfterDelay()
    {
        Start();
        Wait(1.4f);
        Assert.Equal(Define.SCENE_SPLASH, Host.ActiveScene);
        Assert.Equal(1, PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT, 0));
        Assert.True(Printed("[store] connect 14 products") && Printed("[ga] screen Splash") && Printed("[facebook] activate app"));
        Assert.True(Printed("Fetch completed successfully!") && Printed("[playgames] sign in"));
        Assert.Equal(4, Host.Printed.FindAll(l => l.StartsWith("[notification] #")).Count);
        Assert.Contains(Server.Requests, r => r.StartsWith("/user/register_remote_notification_token"));
        Assert.True(Printed("[crashlytics] user 1"));
        // Brings elapsed time to 1.6 seconds, so the scene change must fall between 1.4 and 1.6
        // seconds after launch.
        Wait(0.2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
        AssertNoErrors();

        // A second launch must raise the stored count to 2, while the crashlytics user line still
        // reads 1.
        Start();
        Wait(0.1f);
        Assert.Equal(2, PlayerPrefs.GetInt(Define.KEY_LAUNCH_COUNT, 0));
        Assert.True(Printed("[crashlytics] user 1"));
    }
}
