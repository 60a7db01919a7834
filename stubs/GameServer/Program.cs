// Stands in for the game's server: runs GameServerHost on a loopback port until Ctrl+C or kill.
// Usage: GameServer --port N --data DIR
using System;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0;
        string dataDir = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
            {
                int.TryParse(args[i + 1], out port);
            }
            else if (args[i] == "--data")
            {
                dataDir = args[i + 1];
            }
        }
        if (port <= 0 || dataDir == null)
        {
            Console.Error.WriteLine("usage: GameServer --port N --data DIR");
            return 1;
        }

        GameServerHost host = new GameServerHost(port, dataDir);
        host.Start();
        Console.WriteLine("game server listening on http://127.0.0.1:{0}/ (data: {1})", port, dataDir);

        ManualResetEvent done = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
        done.WaitOne();
        host.Stop();
        return 0;
    }
}
