using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The start's scene in this process, played through the start's typed lines. The engine and the
/// game keep their state in statics, so each table begins from a fresh process's values.
/// </summary>
public sealed class Table : IDisposable
{
    public readonly Scene scene;
    public readonly StringWriter output = new StringWriter();
    readonly Player player;

    public Table(bool muteSounds = false, bool logsOn = true, string host = null, string join = null, int port = 0, bool flipAlert = false)
    {
        Host.Reset();
        NetworkManager.Instance = null;
        NetworkManager.Offline = true;
        NetworkManager.flipAlert = false;
        NetworkManager.myData = null;
        ((List<TMPro.TMP_Text>)typeof(GameLog).GetField("logList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        if (host != null || join != null)
        {
            OfflineNetwork.NetworkManager session = new GameObject("Network Session").AddComponent<OfflineNetwork.NetworkManager>();
            session.flipAlert = flipAlert;
            if (host != null) session.Host(host, port);
            else session.Join(join, port);
        }
        scene = new Scene(muteSounds, logsOn);
        player = new Player(scene, output);
        Play("wait 0.1");
    }

    // Types the lines and runs the frames until they are all done.
    public void Play(params string[] lines)
    {
        foreach (string line in lines) player.Type(line);
        do
        {
            player.Frame();
            Host.Step(Program.FrameTime);
        }
        while (!player.Idle);
    }

    // Runs frames in real time until the condition holds, for a while at most.
    public bool Until(Func<bool> condition, float seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Host.Step(Program.FrameTime);
            Thread.Sleep(5);
        }
        return true;
    }

    public static int FreePort()
    {
        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static Server Server => (Server)NetworkManager.Instance;

    public static List<Deck> Decks => Player.Decks();

    public static List<string> Log => UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => t.transform.parent != null && t.transform.parent.name == "Content").Select(t => t.text).ToList();

    // The top card of a deck: the last one, drawn in front.
    public static Vector3 Top(Deck deck) => deck.deck[deck.deck.Count - 1].transform.position;

    // A press here takes the deck, not its top card.
    public static string Edge(Deck deck) => At(deck.transform.position, 0.8f);

    public static string At(Vector3 p, float dx = 0, float dy = 0) => FormattableString.Invariant($"{p.x + dx} {p.y + dy}");

    public void Dispose()
    {
        Host.Reset();
    }
}

/// <summary>
/// A start process on this machine, fed typed lines; it ends when its input does.
/// </summary>
public sealed class Start : IDisposable
{
    readonly Process process;
    readonly StringWriter seen = new StringWriter();

    public Start(params string[] args)
    {
        string dll = typeof(Program).Assembly.Location;
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(dll);
        foreach (string arg in args) info.ArgumentList.Add(arg);
        process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (seen) seen.WriteLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
    }

    public void Type(string line)
    {
        process.StandardInput.WriteLine(line);
        process.StandardInput.Flush();
    }

    // Asks for the picture every half second, while the table runs, until it shows the text.
    public bool Shows(Table table, string text)
    {
        for (int i = 0; i < 30; i++)
        {
            Type("show");
            if (table.Until(() => Output.Contains(text), 0.5f)) return true;
        }
        return false;
    }

    public string Output
    {
        get { lock (seen) return seen.ToString(); }
    }

    public void End()
    {
        process.StandardInput.Close();
        process.WaitForExit(20000);
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.Dispose();
    }
}
