/*
 * Tests the inventory: counts loaded from and saved to slot 0, wills collected and selected, the
 * open and close bindings with slowed time, the pause menu, and trading with the NPC. The saved
 * inventory string is "coins|keys|potions", as the text checks show. Each test either seeds
 * preferences between Start and Play or uses StartGame, then drives the game through commands.
 * Trade brings the NPC to its deal offer so the deal tests begin at the button.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : Harness
{
    /// <summary>
    /// The button is looked up again on every read.
    /// </summary>
    private static Button Deal => Commands.Find("DealButton").GetComponent<Button>();

    /// <summary>
    /// Starts the Game with these coins saved and the NPC at its last cluster, then talks to it up
    /// to the deal, which asks one coin.
    /// </summary>
    private static void Trade(string inventory)
    {
        Start();
        PlayerPrefs.SetString("Slot0Inventory", inventory);
        PlayerPrefs.SetInt("Slot0Dialogue_0", 2);
        // Each "wait 1" gives the dialogue time before "key" moves it on.
        Do("click English", "click Play", "touch NPC", "wait 1", "key", "wait 1", "key");
    }

    [Fact]
    public void InventoryCounts_LoadedCollectedSavedHalvedOnDeath()
    {
        Start();
        // Coins 100, keys 0, potions 2. With zero keys, the zero image shows in place of the
        // count.
        PlayerPrefs.SetString("Slot0Inventory", "100|0|2");
        Do("click English", "click Play");
        Assert.Equal("100", Text("CoinsText"));
        Assert.Equal("2", Text("PotionsText"));
        Assert.True(Shown("KeysZeroImage"));
        Assert.False(Shown("KeysText"));
        Do("touch Key", "touch Coin");
        Assert.Equal("101", Text("CoinsText"));
        // Collecting the coin also puts a score of 1 on the achievements leaderboard.
        Assert.Equal(1.0, Score);
        Assert.Equal("1", Text("KeysText"));
        Assert.True(Shown("KeysImage"));
        Assert.False(Shown("KeysZeroImage"));
        Assert.Equal("101|1|2", Save("Inventory"));
        InventoryController.Instance.OnDie();
        // Dying halves the coins with integer division, 101 to 50, and leaves keys and potions
        // unchanged.
        Assert.Equal("50|1|2", Save("Inventory"));
    }

    [Fact]
    public void Wills_CollectedAndSelected()
    {
        StartGame();
        // Sends the trigger message directly, as the player's collider would.
        Commands.Find("WillStatue").SendMessage("OnTriggerEnter2D", Commands.Find("Player").GetComponent<Collider2D>());
        Assert.Equal(1, Playing(22));
        Engine.Seconds(1);
        Assert.Equal("00001", Save("CollectedWills"));
        // Collecting a will raises the leaderboard score to 10000000.
        Assert.Equal(10000000.0, Score);
        Assert.True(Shown("AchievementIndicator0(Clone)"));
        Do("wait 1.5", "key");
        Assert.True(Shown("Hint1"));
        Do("press InventoryOpen", "click WillSlot1");
        Assert.Equal(1, Playing(23));
        // Selecting the collected will plays Sound23 and saves it as the target.
        Assert.Equal(1, PlayerPrefs.GetInt("Slot0TargetWill"));
    }

    [Fact]
    public void InventoryOpenClose_BindingsSwapTimeSlows()
    {
        StartGame();
        Do("press InventoryOpen");
        Assert.True(Shown("InventoryPanel"));
        Assert.Equal(0.025f, Time.timeScale);
        Do("press InventoryClose");
        Assert.False(Shown("InventoryPanel"));
        Assert.False(Shown("PausePanel"));
        Assert.Equal(1f, Time.timeScale);
        // InventoryOpen toggles, so two presses leave the inventory closed. InventoryClose then
        // opens the pause menu because no inventory is open.
        Do("press InventoryOpen", "press InventoryOpen");
        Assert.False(Shown("InventoryPanel"));
        Do("press InventoryClose");
        Assert.True(Shown("PausePanel"));
    }

    [Fact]
    public void Pause_ResumeBackToMenu()
    {
        StartGame();
        var music = Singleton<MusicController>.Instance.GetComponent<AudioSource>();
        var player = Commands.Find("Player").transform;
        Do("press Move 1 0", "press InventoryClose");
        var x = player.position.x;
        Do("wait 1");
        Assert.True(Shown("PausePanel"));
        Assert.False(Shown("MainPanel"));
        Assert.False(music.isPlaying);
        // While paused, the held Move does not change x. After Resume it moves the player again.
        Assert.Equal(x, player.position.x);
        Do("click Resume");
        Assert.False(Shown("PausePanel"));
        Assert.True(Shown("MainPanel"));
        Assert.True(music.isPlaying);
        Assert.True(player.position.x > x);
        Do("press InventoryClose", "click BackToMenu");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void Trading_DealMadeDocumentsKept()
    {
        Trade("1|0|0");
        Assert.True(Deal.interactable);
        Do("click DealButton");
        // The deal takes the single coin, 1 to 0, so the coins zero image shows, and the button
        // turns off once the documents are held.
        Assert.True(Shown("CoinsZeroImage"));
        Assert.Equal(1, PlayerPrefs.GetInt("Slot0HaveDocs"));
        Assert.False(Deal.interactable);
        Do("leave NPC", "touch NPC", "wait 1");
        Assert.Equal("Your documents are in order.", Text("DialogueLine(Clone)"));
        // Once the documents are held, the NPC's collider is disabled.
        Assert.False(Commands.Find("NPC").GetComponent<CapsuleCollider2D>().enabled);
        Reload();
        // The spent coin stays spent after reloading from the save.
        Assert.True(Shown("CoinsZeroImage"));
    }

    [Fact]
    public void Trading_ShortStockDisabledAndRefused()
    {
        Trade("0|0|0");
        Assert.False(Deal.interactable);
        Do("click DealButton");
        // Invoke calls the listeners whatever interactable is, so the unchanged save and HaveDocs
        // show that the deal itself refuses when coins are short.
        Deal.onClick.Invoke();
        Assert.Equal("0|0|0", Save("Inventory"));
        Assert.Equal(0, PlayerPrefs.GetInt("Slot0HaveDocs"));
    }
}
