/*
 * Tests the Game scene's level objects against what they save in slot 0 preferences and what they
 * show. Covered are NPC dialogue, doors, the heavy object, hints, pickups, camera zones, parallax
 * and will statues. Most tests use StartGame or StartWith, act through commands or SendMessage,
 * then check objects by name and the saved strings. Reload pauses, goes back to the menu and plays
 * again, which shows what is restored from the save.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

public class LevelTests : Harness
{
    /// <summary>
    /// If the object is missing, reading transform throws.
    /// </summary>
    private static Transform Find(string name) => Commands.Find(name).transform;

    private static string Music => Singleton<MusicController>.Instance.GetComponent<AudioSource>().clip.name;

    /// <summary>
    /// Reads the door's Animator flag Opened, which is false until the door is opened.
    /// </summary>
    private static bool Opened => Commands.Find("Door").GetComponent<Animator>().GetBool("Opened");

    /// <summary>
    /// Starts the Game with this slot key saved.
    /// </summary>
    private static void StartWith(string key, string value)
    {
        Start();
        PlayerPrefs.SetString("Slot0" + key, value);
        Do("click English", "click Play");
    }

    [Fact]
    public void Dialogue_TypedSavedLeftAndTrading()
    {
        StartGame();
        Do("touch NPC");
        // The dialogue text keeps its rich-text color tag.
        Assert.Contains("Hello, <color=#FFD700>t", Text("DialogueLine(Clone)"));
        Assert.Equal("NPCDialogue", Find("DialogueLine(Clone)").parent.name);
        Assert.True(Shown("DialogueCamera"));
        Do("wait 1", "key");
        Assert.Contains("DialogueLine(Clone) (22, 4) \"Hi.\"", Commands.Look());
        // The first line is placed under the NPC's dialogue object and later lines under
        // DialogueCanvas.
        Assert.Equal("DialogueCanvas", Find("DialogueLine(Clone)").parent.name);
        Do("wait 1", "key", "wait 2");
        // Finishing the first cluster saves Dialogue_0 as 1 and the second finish saves 2, so each
        // talk moves one cluster on.
        Assert.Equal(1, PlayerPrefs.GetInt("Slot0Dialogue_0"));
        Assert.Equal("You have no documents.", Text("DialogueLine(Clone)"));
        // Without the documents the NPC's collider stays enabled.
        Assert.True(Commands.Find("NPC").GetComponent<CapsuleCollider2D>().enabled);
        Do("leave NPC");
        Assert.False(Shown("DialogueLine(Clone)"));
        Assert.False(Shown("DialogueCamera"));
        Do("touch NPC", "wait 1", "key", "wait 2");
        Assert.Equal(2, PlayerPrefs.GetInt("Slot0Dialogue_0"));
        Assert.Equal("You have no documents.", Text("DialogueLine(Clone)"));
        Do("wait 1", "key");
        Assert.StartsWith("Want to", Text("DialogueLine(Clone)"));
        Do("wait 1", "key");
        Assert.True(Shown("DealButton"));
    }

    [Fact]
    public void Doors_OpenedAndSaved()
    {
        StartGame();
        Assert.False(Opened);
        Do("click DoorLever");
        Assert.Contains("Door (50, 2) Opened", Commands.Look());
        // Opening removes the door's BoxCollider2D.
        Assert.True(Commands.Find("Door").GetComponent<BoxCollider2D>() == null);
        Assert.Equal("1", Save("OpenedDoors"));
    }

    [Fact]
    public void Doors_PastSavedStringClosedOpenedRemembered()
    {
        // An empty saved string loads the door closed, and opening it is still remembered across
        // Reload.
        StartWith("OpenedDoors", "");
        Assert.False(Opened);
        Do("click DoorLever");
        Reload();
        Assert.True(Opened);
        Assert.True(Commands.Find("Door").GetComponent<BoxCollider2D>() == null);
    }

    [Fact]
    public void Heavy_PositionRemembered()
    {
        StartGame();
        // The start position is saved at once as "x|y".
        Assert.Equal("34|2.5", Save("HeavyPos_0"));
        var body = Commands.Find("Heavy").GetComponent<Rigidbody2D>();
        body.linearVelocity = new Vector2(2, 0);
        // At 2 units per second for one second from x 34, the body passes 35.
        Engine.Seconds(1);
        body.linearVelocity = Vector2.zero;
        var x = body.transform.position.x;
        Assert.True(x > 35);
        Reload();
        Assert.Equal(x, Find("Heavy").position.x, 3);
        // After Reload, y is 3, not the first saved 2.5.
        Assert.Equal(3, Find("Heavy").position.y, 3);
    }

    /// <summary>
    /// The statue holds will 2, so collecting it first queues hint 3 behind hint 1.
    /// </summary>
    [Fact]
    public void Hints_QueuedShownClosedSaved()
    {
        StartGame();
        // Sets the statue's private attachedWill field to Will.Second.
        Scenes.Set(Commands.Find("WillStatue").GetComponent<WillStatueController>(), "attachedWill", Will.Second);
        Do("touch WillStatue", "wait 1.5", "key");
        Assert.True(Shown("Hint1"));
        Assert.False(Shown("Hint3"));
        // One digit per hint. Hints 1 and 3 are marked 1 while queued or shown.
        Assert.Equal("01010000000", Save("Hints"));
        Do("press InventoryOpen");
        Assert.True(Shown("Hint3"));
        Do("click WillSlot2", "press InventoryClose");
        Assert.False(Shown("Hint1"));
        Assert.False(Shown("Hint3"));
        // Closing both turns their digits from 1 to 2.
        Assert.Equal("02020000000", Save("Hints"));
    }

    [Fact]
    public void Hints_ClosedNeverShownAgain()
    {
        // Hint 1 saved as 2 stays closed. Touching the statue does not show it, and the string
        // does not change.
        StartWith("Hints", "02000000000");
        Do("touch WillStatue", "wait 1.5", "key");
        Assert.False(Shown("Hint1"));
        Assert.Equal("02000000000", Save("Hints"));
    }

    [Fact]
    public void ItemPickup_CountedRememberedGone()
    {
        StartGame();
        Do("touch Coin");
        Assert.False(Shown("Coin"));
        Assert.True(Shown("CollectParticles(Clone)"));
        Assert.Equal("1", Text("CoinsText"));
        // The coin's entry in CollectedCoins is saved, so after Reload it stays gone while the
        // uncollected Key remains.
        Assert.Equal("1", Save("CollectedCoins"));
        Reload();
        Assert.False(Shown("Coin"));
        Assert.True(Shown("Key"));
        Assert.Equal("1", Text("CoinsText"));
    }

    [Fact]
    public void CameraZones_BoundsTilemapsMusic()
    {
        StartGame();
        Assert.StartsWith("Menu", Music);
        Commands.Find("Zone1").SendMessage("OnTriggerEnter2D", Commands.Find("Player").GetComponent<Collider2D>());
        Do("touch Zone1");
        Assert.True(Shown("Tilemap1"));
        Assert.False(Shown("Tilemap0"));
        // Entering Zone1 swaps Tilemap0 for Tilemap1 and makes Zone1's collider the confiner's
        // bounds. The music changes to Forest a second later.
        Assert.Same(Commands.Find("Zone1").GetComponent<Collider2D>(),
            Commands.Find("CinemachineCamera").GetComponent<Unity.Cinemachine.CinemachineConfiner2D>().BoundingShape2D);
        Do("wait 1");
        Assert.StartsWith("Forest", Music);
        // After the transition, Damping is back at 1, 1, 1.
        Assert.Equal(new Vector3(1, 1, 1), Commands.Find("CinemachineCamera").GetComponent<Unity.Cinemachine.CinemachinePositionComposer>().Damping);
    }

    [Fact]
    public void CameraZones_ActiveZoneReenteredNoTransition()
    {
        StartGame();
        var player = Commands.Find("Player");
        Commands.Find("Zone0").SendMessage("OnTriggerEnter2D", player.GetComponent<Collider2D>());
        // Re-entering the active Zone0 starts no transition, so InventoryClose pauses at once.
        // Music and tilemaps do not change.
        Assert.False(player.GetComponent<PlayerController>().isTransitioning);
        Do("press InventoryClose");
        Assert.True(Shown("PausePanel"));
        Do("click Resume", "wait 1");
        Assert.StartsWith("Menu", Music);
        Assert.True(Shown("Tilemap0"));
        Assert.False(Shown("Tilemap1"));
    }

    [Fact]
    public void Parallax_FollowsCameraByStrength()
    {
        StartGame();
        Do("press Move 1 0", "release Move");
        var camera = Find("MainCamera").position;
        Assert.True(camera.x > 30);
        // The camera follows the player's x exactly, with no damping.
        Assert.Equal(Find("Player").position.x, camera.x);
        var layer = Find("Parallax");
        // The layer sits at 22 × 0.95 + camera.x × 0.05. With the camera at 40 that gives 20.9 + 2
        // = 22.9.
        Assert.Equal(22 * 0.95 + camera.x * 0.05, layer.position.x, 3);
        Assert.Equal(7.7, layer.position.y, 3);
        Assert.Equal(0.95, layer.localScale.x, 3);
    }

    [Fact]
    public void WillStatues_SpawnWillLightHintLock()
    {
        StartGame();
        var light = Commands.Find("WillLight").GetComponent<Light2D>();
        Assert.Equal(0, light.intensity);
        Do("touch WillStatue", "press Move 1 0");
        // Touching the statue saves the spawn as "40|2".
        Assert.Equal("40|2", Save("Spawn"));
        Assert.True(Shown("SpawnChangedParticles(Clone)"));
        Assert.True(Shown("CollectWillParticles(Clone)"));
        // The statue's light goes from 0 to 10.
        Assert.Equal(10, light.intensity);
        Assert.True(Shown("StatueCamera"));
        Assert.True(Shown("StatueHintEnglish"));
        // While the statue's hint is shown, the held Move leaves the player at 22. The key closes
        // the hint and camera, and movement returns.
        Assert.Equal(22, Find("Player").position.x);
        Do("wait 1", "key");
        Assert.False(Shown("StatueHintEnglish"));
        Assert.False(Shown("StatueCamera"));
        Assert.True(Find("Player").position.x > 22);
    }

    [Fact]
    public void WillStatues_CollectedWillNothingHappens()
    {
        StartWith("CollectedWills", "00001");
        Commands.Find("WillStatue").SendMessage("OnTriggerEnter2D", Commands.Find("Player").GetComponent<Collider2D>());
        Assert.Equal(0, Playing(22));
        Do("wait 1");
        // The board holds a score of 0, not the will's 10000000, so collecting an already
        // collected will adds no score.
        Assert.Equal(0.0, Score);
        Assert.False(Shown("StatueCamera"));
    }
}
