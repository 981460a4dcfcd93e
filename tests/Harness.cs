using System.IO;
using System.Linq;
using Unity.Services.Core;
using Unity.Services.Leaderboards;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, with fresh preferences and leaderboards, and drives it
/// through the example's typed commands.
/// </summary>
public abstract class Harness
{
    /// <summary>
    /// A fresh start: no preferences, the services reachable with empty leaderboards.
    /// </summary>
    protected static void Start(string scene = null, bool online = true)
    {
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        UnityServices.Reachable = online;
        LeaderboardsService.Instance.Boards.Clear();
        Program.Start(scene);
    }

    /// <summary>
    /// Runs typed lines, each followed by a second of frames, and returns what they printed.
    /// </summary>
    protected static string Do(params string[] lines)
    {
        var output = new StringWriter();
        foreach (var line in lines) Commands.Run(line, output);
        return output.ToString();
    }

    /// <summary>
    /// From a fresh start to the Game scene: English picked, Play clicked.
    /// </summary>
    protected static void StartGame()
    {
        Start();
        Do("click English", "click Play");
        Assert.Equal("Game", Scene);
    }

    /// <summary>
    /// Pause, Back to menu and Play: the Game scene loaded again from the save.
    /// </summary>
    protected static void Reload() => Do("press InventoryClose", "click BackToMenu", "click Play");

    protected static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// A string saved in slot 0.
    /// </summary>
    protected static string Save(string key) => PlayerPrefs.GetString("Slot0" + key);

    protected static bool Shown(string name) => Commands.Find(name) != null;

    protected static string Text(string name) => Commands.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    /// <summary>
    /// The sound objects playing the clip "Sound{id}".
    /// </summary>
    protected static int Playing(int id) =>
        Engine.AllObjects.Count(o => o.GetComponent<AudioSource>() is { isPlaying: true } s && s.clip.name == $"Sound{id}");

    protected static double? Score => LeaderboardsService.Instance.Boards.TryGetValue("achievements", out var board) && board.Count > 0
        ? board.Values.First() : null;
}
