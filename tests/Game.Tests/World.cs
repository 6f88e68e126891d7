// Drives the game as a person does through the start (example/): a save folder, the start's scenes, its commands.
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    static bool registered;
    static string server;

    public static string DataDir { get; private set; }

    // The game started on a save folder (a new one unless given); offline unless the server stand-in is asked for.
    public static void Start(string dataDir = null, bool online = false)
    {
        // Invariant culture keeps printed and parsed numbers the same on any machine.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        DataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        // Offline still sets a loopback address, so the game's server calls never leave this
        // machine.
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", online ? Server() : "http://127.0.0.1:9");
        Engine.Reset();
        // Only fields of Unity object types are cleared, since they belong to the reset engine;
        // other GlobalVars fields carry over.
        foreach (FieldInfo f in typeof(GlobalVars).GetFields())
        {
            if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        }
        if (!registered) { Scenes.Register(); registered = true; }
        SceneManager.LoadScene("main");
        Engine.Frame();
        Engine.Run(3);
    }

    // A new game whose start country is chosen: the tutorial's first campaign.
    public static void NewGame(int country = 12, bool online = false)
    {
        Start(null, online);
        Do("click Country" + country + " Clicked", "click Confirm AnswerQuest true");
    }

    // The tutorial over, as the game leaves it, and a new start on the save: the menu's buttons are open.
    public static void LeaveTutorial(bool online = false)
    {
        PlayerPrefs.SetInt("tutorial", 0);
        // Saved before Start reloads from the same DataDir.
        Dm.SaveData();
        Start(DataDir, online);
    }

    // A new game past the tutorial.
    public static void Veteran(bool online = false)
    {
        NewGame(12, online);
        LeaveTutorial(online);
    }

    public static DataManager Dm => GlobalVars.dm;
    public static Player_Data_v2 Pd => GlobalVars.dm.data.playerD;
    public static Country_Data C(int id) => GlobalVars.dm.data.countryD[id];

    // Runs the start's commands and returns what they printed.
    public static string Do(params string[] commands)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string c in commands) Program.Run(c);
        }
        finally
        {
            // Restored in finally so a throwing command doesn't leave later output captured.
            Console.SetOut(before);
        }
        return output.ToString();
    }

    // The server stand-in, started once in this process.
    public static string Server() => server ??= StartServer();

    // A server stand-in of its own (empty, or with the given state.json), on a free port with its own data folder.
    public static string StartServer(string state = null)
    {
        string dir = Directory.CreateTempSubdirectory("server").FullName;
        if (state != null) File.WriteAllText(Path.Combine(dir, "state.json"), state);
        var probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        // The probe only finds a free port and releases it so the server can bind it; another
        // process could take it in between.
        probe.Stop();
        var main = Assembly.Load("GameServer").EntryPoint;
        new Thread(() => main.Invoke(null, new object[] { new[] { port.ToString(), dir } })) { IsBackground = true }.Start();
        // Waits up to 100 × 50 ms, about 5 s, for the server to accept, then returns the URL even
        // if it never did.
        for (int i = 0; i < 100; i++)
        {
            try { new TcpClient("127.0.0.1", port).Dispose(); break; }
            catch (SocketException) { Thread.Sleep(50); }
        }
        return "http://127.0.0.1:" + port;
    }

    // A server stand-in of its own (empty, or with the given state.json) that the game talks to from now on.
    internal static void OwnServer(string state = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", StartServer(state));
    }

    // The server's answer to a name for a player, through the game's own call.
    internal static string Name(string name, string user)
    {
        string answer = "none";
        Pd.userServerID = user;
        GlobalVars.com.StartCoroutine(GlobalVars.com.SendPlayerName(name, r => answer = r));
        // The answer only counts if the coroutine finishes within this wait; otherwise "none" is
        // returned.
        Do("wait 0.1");
        return answer;
    }
}
