using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player as a user would (fresh save folder, a game server stand-in on a loopback port).</summary>
public abstract class PlayerTest : IDisposable
{
    protected readonly string Save = Directory.CreateTempSubdirectory("hexa-test").FullName;
    protected GameServerHost Server;
    protected string Url;

    protected void Start(bool withServer = true, int seed = 1)
    {
        if (withServer && Server == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new GameServerHost(port, Path.Combine(Save, "server"));
            Server.Start();
            Url = "http://127.0.0.1:" + port;
        }
        Player.Boot(Save, withServer ? Url : null);
        UnityEngine.Random.InitState(seed);
    }

    /// <summary>Boots straight into the main screen (the splash waits 1.5 s).</summary>
    protected void StartAtMain(bool withServer = true)
    {
        Start(withServer);
        Wait(2f);
        Assert.Equal(Define.SCENE_MAIN, Host.ActiveScene);
    }

    /// <summary>Starts the level from the main screen's start button and, unless kept, closes its tutorial and mission
    /// popups; true when it had a tutorial popup.</summary>
    protected bool Play(int level, Action before = null, bool keepPopups = false)
    {
        StartAtMain();
        GameData.Instance.user.Level = level;
        if (before != null) before();
        Do("tap btnStart");
        Wait(3.5f);
        Assert.Equal(Define.SCENE_GAME, Host.ActiveScene);
        bool tutorial = Find("TutorialPopup(Clone)") != null;
        if (keepPopups) return tutorial;
        if (tutorial) Do("tap TutorialPopup(Clone)/btnOk");
        Wait(0.1f);
        Do("tap MissionPopup(Clone)/btnOk");
        Wait(1f);
        return tutorial;
    }

    protected string Do(string command) { return Player.Execute(command); }
    protected void Wait(float seconds) { Host.Wait(seconds); }
    protected GameObject Find(string path) { return Player.Find(path); }
    protected string Text(string path) { return Find(path).GetComponent<Text>().text; }
    protected bool Printed(string part) { lock (Host.Printed) return Host.Printed.Any(l => l.Contains(part)); }

    protected void AssertNoErrors()
    {
        lock (Host.Printed) Assert.DoesNotContain(Host.Printed, l => l.StartsWith("[error]"));
    }

    public void Dispose()
    {
        Server?.Stop();
    }
}
