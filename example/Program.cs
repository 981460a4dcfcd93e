using System;
using System.IO;
using Unity.Services.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The program's start: does the engine's part, opening the first scene and turning typed lines
/// into input until the input ends or the game quits.
/// </summary>
public static class Program
{
    private static bool hooked;

    public static void Main(string[] args)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.Create), "Platformer");
        Directory.CreateDirectory(folder);
        PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.txt");
        // PLATFORMER_OFFLINE=1 starts with the online services unreachable.
        UnityServices.Reachable = Environment.GetEnvironmentVariable("PLATFORMER_OFFLINE") != "1";
        Start(args.Length > 0 ? args[0] : null);

        string line;
        while (!Application.hasQuit && (line = Console.In.ReadLine()) != null)
            Commands.Run(line, Console.Out);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Opens Initialization and runs frames until the Menu opens (at most 20 seconds, so an
    /// offline start stops on the error panel); then opens the named scene, if any.
    /// </summary>
    public static void Start(string scene = null)
    {
        Engine.Reset();
        if (!hooked)
        {
            SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name);
            hooked = true;
        }
        SceneManager.LoadScene("Initialization");
        for (var frame = 0; frame < 20 * 60 && SceneManager.GetActiveScene().name != "Menu"; frame++)
            Engine.Frame();
        // A second of frames, as after each command, so the Menu's fade-in ends.
        Engine.Seconds(1);

        if (scene == null) return;
        SceneManager.LoadScene(scene);
        Engine.Seconds(1);
    }
}
