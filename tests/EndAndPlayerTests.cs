/*
 * Tests the End scene and player behaviour, with the game driven by typed commands and by direct
 * calls to Unity messages. In the End scene the player may only move right and must land, touch
 * the flower and choose a save, which marks that slot completed. The menu button test calls the
 * pointer handlers directly and checks their sounds, highlighter and scale. The player test seeds
 * slot 0 preferences before Play to check spawn, target will, zone transitions and the NPC lock.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class EndAndPlayerTests : Harness
{
    [Fact]
    public void Ending_RightOnlyDustLandingFlowerToMenu()
    {
        // Loads the End scene directly instead of the menu.
        Start("End");
        var player = Commands.Find("Player");
        Do("press Move 1 0");
        var x = player.transform.position.x;
        Assert.True(x > 0);
        Assert.True(Shown("RunParticles(Clone)"));
        Do("press Move -1 0");
        // Moving left leaves x unchanged, so only rightward movement is allowed here.
        Assert.Equal(x, player.transform.position.x);
        player.SendMessage("OnCollisionEnter2D", new Collision2D(Commands.Find("Ground")));
        // Range(13, 8) covers sounds 13 to 20. Exactly one of them plays on landing.
        Assert.Equal(1, Enumerable.Range(13, 8).Sum(Playing));
        Assert.True(Shown("LandingParticles(Clone)"));
        Do("touch HolyFlower", "click English", "click SelectSave");
        Assert.Equal("Menu", Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("Slot0GameCompleted"));
        Assert.True(Shown("Slot0Completed"));
    }

    /// <summary>
    /// The pointer enters and leaves the About button, as the event system would, then clicks it.
    /// </summary>
    [Fact]
    public void ButtonFeedback_SoundsHighlighterGrowth()
    {
        Start();
        Do("click English");
        var button = Commands.Find("About").GetComponent<ButtonInteractionController>();
        // Later calls pass null, so the handlers do not read the event data.
        button.OnPointerEnter(new PointerEventData());
        Assert.Equal(1, Playing(0));
        Engine.Seconds(0.5f);
        Assert.True(Shown("Highlighter"));
        Assert.Contains("About (0, 0) x1.1", Commands.Look());
        button.OnPointerExit(null);
        Engine.Seconds(0.5f);
        Assert.False(Shown("Highlighter"));
        // The scale returns from 1.1 to 1 within half a second of the pointer leaving.
        Assert.Equal(1, button.transform.localScale.x, 3);
        button.OnPointerDown(null);
        Assert.Equal(1, Playing(1));
        Assert.True(Shown("Highlighter"));
        Engine.Seconds(0.5f);
        Assert.False(Shown("Highlighter"));
    }

    [Fact]
    public void Player_MovesStartsAtSpawnTargetWillZones()
    {
        Start();
        // Start cleared the preferences, so these are set between Start and Play for the Game
        // scene to read. The spawn is "x|y", and x is checked to be 40.
        PlayerPrefs.SetString("Slot0Spawn", "40|2");
        PlayerPrefs.SetString("Slot0CollectedWills", "00010");
        PlayerPrefs.SetInt("Slot0TargetWill", 2);
        Do("click English", "click Play");
        var player = Commands.Find("Player");
        Assert.Equal(40, player.transform.position.x);
        Do("press InventoryOpen", "click WillSlot2");
        // TargetWill is already 2, and clicking WillSlot2 plays no Sound23.
        Assert.Equal(0, Playing(23));
        Do("press InventoryClose", "press Move 1 0");
        Assert.True(player.transform.position.x > 40);
        Commands.Find("Zone1").SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
        // While the zone transition runs, InventoryClose does not pause. After another second of
        // frames it does.
        Do("press InventoryClose");
        Assert.False(Shown("PausePanel"));
        Do("press InventoryClose");
        Assert.True(Shown("PausePanel"));
        Do("click Resume");
        var x = player.transform.position.x;
        // Move has been held since it was first pressed, but touching the NPC keeps x unchanged.
        Do("touch NPC");
        Assert.Equal(x, player.transform.position.x);
    }
}
