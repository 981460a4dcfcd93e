/*
 * Tests the music controller through the menu, pause and scene changes, the pitch and volume of
 * spawned sounds, and the input handler. Each test starts fresh through Harness and drives the
 * game with typed commands. The input test checks that every action fires its event in the order
 * pressed, and that move, dash and pointer values follow presses and releases until the handler is
 * disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AudioInputTests : Harness
{
    /// <summary>
    /// The loudest point of a 4 s track, between its fades, is the music volume. The Menu asks for
    /// set 0 as it opens, and the set changes a second later.
    /// </summary>
    [Fact]
    public void Music_SetsPauseResumeVolume()
    {
        Start();
        var music = Singleton<MusicController>.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.StartsWith("Menu", music.clip.name);
        Do("click English", "click Settings", "click MusicVolume 1");
        var peak = 0f;
        // The volume rises and falls with the fades, so the test samples it once per frame for 240
        // frames and keeps only the highest value.
        for (var i = 0; i < 240; i++, Engine.Frame()) peak = Math.Max(peak, music.volume);
        // The third argument compares to three decimal places, so float drift in the fade does not
        // fail the test.
        Assert.Equal(0.4f, peak, 3);
        Do("click SettingsBack", "click Play", "touch Zone1", "wait 0");
        Assert.StartsWith("Forest", music.clip.name);
        Do("press InventoryClose");
        Assert.False(music.isPlaying);
        Do("click Resume");
        Assert.True(music.isPlaying);
        Do("press InventoryClose", "click BackToMenu");
        Assert.Equal("Menu", Scene);
        // The scene is already Menu, but after the second of frames that follows the click the
        // clip is still Forest.
        Assert.StartsWith("Forest", music.clip.name);
        Engine.Seconds(0.5f);
        Assert.StartsWith("Menu", music.clip.name);
        Assert.True(music.isPlaying);
    }

    /// <summary>
    /// The inventory slows time, so the sounds spawned while it is open outlast the commands.
    /// </summary>
    [Fact]
    public void Sounds_PitchAndVolume()
    {
        StartGame();
        Do("press InventoryOpen", "touch Coin");
        // The spawned sound objects are found by their names.
        var open = Commands.Find("Sound9").GetComponent<AudioSource>();
        var coin = Commands.Find("Sound10").GetComponent<AudioSource>();
        Assert.True(open.isPlaying && coin.isPlaying);
        Assert.InRange(open.pitch, 0.95f, 1.05f);
        Assert.InRange(coin.pitch, 1.1f, 1.15f);
        Assert.Equal(0.4f, coin.volume);
        // A second InventoryOpen closes the inventory and restores time, so both sounds can finish
        // before the count.
        Do("press InventoryOpen", "wait 0");
        Assert.Equal(0, Playing(10));
    }

    [Fact]
    public void Input_ActionsReachHandler()
    {
        Start();
        var input = Singleton<InputHandler>.Instance;
        var lines = new[] { "press Jump", "release Jump", "press InventoryOpen", "press InventoryClose", "press Interact", "press Map" };
        // The events are in the same order as the lines, so the log equals lines only if each
        // press reaches its own event once.
        var events = new[] { input.JumpTriggered, input.JumpReleased, input.InventoryOpenTriggered, input.InventoryCloseTriggered, input.InteractTriggered, input.MapTriggered };
        var log = new List<string>();
        for (var i = 0; i < lines.Length; i++)
        {
            // The loop variable is shared by all iterations, so each closure captures its own copy
            // of the line.
            var line = lines[i];
            events[i].AddListener(() => log.Add(line));
        }
        Do(lines);
        Assert.Equal(lines, log);
        Do("press Move 1 0", "press Dash", "press MousePosition 3 4");
        Assert.Equal(new Vector2(1, 0), input.MoveInput);
        Assert.True(input.DashTriggered);
        Do("release Move", "release Dash", "release MousePosition");
        Assert.Equal(Vector2.zero, input.MoveInput);
        Assert.False(input.DashTriggered);
        // Unlike Move and Dash, MousePosition keeps its last value after release.
        Assert.Equal(new Vector2(3, 4), input.MousePosition);
        input.enabled = false;
        Do("press Jump", "press Move 1 0");
        // Disabling the handler stops new events and move input, so the log stays at its six
        // entries.
        Assert.Equal(6, log.Count);
        Assert.Equal(Vector2.zero, input.MoveInput);
    }
}
