// Stand-in for the Unity player: what it does with the boot scene, and no more. It creates the
// boot scene's objects (ApplicationManager with its scene names and the application close
// handler, the Services object with its ServiceData assets), then runs the frame loop in real
// time; the engine prints the log. Scenes are not written, so a state whose scene holds no view
// stops there, after SceneLoader's warning.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using quarefen.jalrolix;
using quarefen.management.game;
using quarefen.VSS;
using UnityEngine;

public static class Program
{
    /// <summary>Options: --seconds N stops after N seconds of real time (0, the default, runs until the game quits).</summary>
    public static int Main(string[] args)
    {
        double seconds = 0;
        for (int i = 0; i + 1 < args.Length; i++)
            if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);

        Boot();
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!Application.quitRequested && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
        {
            double now = clock.Elapsed.TotalSeconds;
            FrameLoop.Step((float)(now - last));
            last = now;
            Thread.Sleep(1000 / Application.targetFrameRate);
        }
        return 0;
    }

    /// <summary>The boot scene: the objects it holds, with their saved values.</summary>
    public static void Boot()
    {
        GameObject services = new GameObject("Services");
        services.SetActive(false);
        Resources.Populate(services.AddComponent<Services>(), "services");
        services.SetActive(true);

        GameObject manager = new GameObject("ApplicationManager");
        manager.SetActive(false);
        Resources.Populate(manager.AddComponent<ApplicationManager>(), "application_manager");
        manager.AddComponent<ApplicationCloseHandler>();
        manager.SetActive(true);
    }
}
