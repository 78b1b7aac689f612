// Stand-in for the game's REST server (in-memory, loopback only): command-line entry point.
// Usage: Server [--port 5080] [--seed path/to/seed.json]
using System.Globalization;

namespace StandIn.Server;

public static class Program
{
    public static async Task<int> Main(string[] args)
    {
        int port = 5080;
        string? seedPath = null;
        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i];
            string? value = null;
            int eq = arg.IndexOf('=');
            if (eq > 0)
            {
                value = arg.Substring(eq + 1);
                arg = arg.Substring(0, eq);
            }
            else if (i + 1 < args.Length && (arg == "--port" || arg == "--seed"))
            {
                value = args[++i];
            }

            if (arg == "--port" && value != null)
            {
                if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || port < 0 || port > 65535)
                {
                    Console.Error.WriteLine("Bad port: " + value);
                    return 2;
                }
            }
            else if (arg == "--seed" && value != null)
            {
                seedPath = value;
            }
            else
            {
                Console.Error.WriteLine("Usage: Server [--port 5080] [--seed seed.json]");
                return 2;
            }
        }

        var app = GameServer.Start(port, seedPath);
        Console.WriteLine("Stand-in game server listening on " + GameServer.BaseUri(app));
        await app.WaitForShutdownAsync();
        return 0;
    }
}
