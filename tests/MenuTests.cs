/*
 * Drives the menu through the Harness helpers and checks panel switching, clicks during fades,
 * save slot display and wiping, volume storage, language changes and achievement shares. Most
 * tests call Start, click a language, reload the Menu scene and let Engine advance time before
 * clicking, so the scene is read after its setup has run. State is seeded beforehand through
 * PlayerPrefs keys and the "achievements" board of LeaderboardsService. It is then checked through
 * Shown, Text, Scene, Score and Commands.Look.
 */
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Leaderboards;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Harness
{
    [Fact]
    public void MenuNavigation()
    {
        Start();
        Do("click English");
        // Each panel must hide MainPanel when opened and bring it back through its Back button,
        // checked in both directions for all four panels.
        foreach (var p in new[] { "SelectSave", "Settings", "Achievements", "About" })
        {
            Do("click " + p);
            Assert.True(Shown(p + "Panel"));
            Assert.False(Shown("MainPanel"));
            Do($"click {p}Back");
            Assert.False(Shown(p + "Panel"));
            Assert.True(Shown("MainPanel"));
        }
        Do("click Play");
        Assert.Equal("Game", Scene);
        // The Play click left the Game scene active, so the menu is started again before Quit is
        // clicked.
        Program.Start();
        Do("click Quit");
        Assert.True(Shown("QuitConfirmation"));
        Assert.False(Shown("MainPanel"));
        Do("click ConfirmQuit");
        Assert.True(Application.hasQuit);
    }

    /// <summary>
    /// Buttons are clicked through onClick alone, so the clicks land inside the fades.
    /// </summary>
    [Fact]
    public void ClickDuringFade_Ignored()
    {
        Start();
        Do("click English");
        // Click invokes onClick directly, so clicks land inside whatever fade is running.
        void Click(string name) => Commands.Find(name).GetComponent<Button>().onClick.Invoke();
        SceneManager.LoadScene("Menu");
        // Two frames let the reloaded menu run its setup before the first click.
        Engine.Frames(2);
        Click("Play");
        Engine.Seconds(1);
        // One second after Play the scene is still Menu, so the Play click made right after
        // loading was dropped.
        Assert.Equal("Menu", Scene);
        Click("Settings");
        Assert.True(Shown("FadeOut"));
        // The About click comes during the Settings FadeOut and must be ignored, as the AboutPanel
        // check further down shows.
        Click("About");
        Engine.Seconds(0.3f);
        Assert.True(Shown("FadeIn"));
        // SettingsBack during the fade-in is dropped too: 0.3 s later the fade has ended and
        // SettingsPanel is still the one shown.
        Click("SettingsBack");
        Engine.Seconds(0.3f);
        Assert.False(Shown("FadeIn"));
        Assert.True(Shown("SettingsPanel"));
        Assert.False(Shown("AboutPanel"));
        Click("SettingsBack");
        // 0.6 s lets the return fade finish, so the Quit click is taken and shows the confirmation
        // with no FadeOut.
        Engine.Seconds(0.6f);
        Click("Quit");
        Assert.True(Shown("QuitConfirmation"));
        Assert.False(Shown("FadeOut"));
        Click("UndoQuit");
        Assert.True(Shown("MainPanel"));
        Assert.False(Shown("QuitConfirmation"));
    }

    [Fact]
    public void SaveSlots_ShownSelectedWiped()
    {
        Start();
        PlayerPrefs.SetInt("FirstLoad", 0);
        // The first inventory field is the money shown: 3 for slot 0 and 7 for slot 1.
        PlayerPrefs.SetString("Slot0Inventory", "3|0|0");
        // With "00001" slot 0 shows will 0 and not will 1; with "00011" slot 1 shows will 1, so
        // the digits are counted from the right.
        PlayerPrefs.SetString("Slot0CollectedWills", "00001");
        PlayerPrefs.SetInt("Slot0GameCompleted", 1);
        PlayerPrefs.SetString("Slot1Inventory", "7|0|0");
        PlayerPrefs.SetString("Slot1CollectedWills", "00011");
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click SelectSave");
        Assert.Equal("3", Text("Slot0Money"));
        Assert.Equal("7", Text("Slot1Money"));
        Assert.True(Shown("Slot0Will0") && Shown("Slot1Will1") && Shown("Slot0Completed") && Shown("Slot0Current"));
        Assert.False(Shown("Slot0Will1") || Shown("Slot1Completed") || Shown("Slot1Current"));
        // Undo must leave the slot untouched; only ConfirmClearSlot resets it, writing "0|0|0"
        // back to PlayerPrefs.
        Do("click ClearSlot0", "click UndoClearSlot");
        Assert.Equal("3", Text("Slot0Money"));
        Do("click ClearSlot0");
        Assert.False(Shown("MainSavesPlaceholder"));
        Do("click ConfirmClearSlot");
        Assert.Equal("0", Text("Slot0Money"));
        Assert.False(Shown("Slot0Will0") || Shown("Slot0Completed"));
        Assert.Equal("0|0|0", PlayerPrefs.GetString("Slot0Inventory"));
        // Selecting slot 1 moves the Current mark, and Play then shows its 7 coins in the game.
        Do("click Slot1");
        Assert.True(Shown("Slot1Current"));
        Assert.False(Shown("Slot0Current"));
        Do("click SelectSaveBack", "click Play");
        Assert.Equal("7", Text("CoinsText"));
    }

    [Fact]
    public void VolumeSliders_StoredAndFollowed()
    {
        Start();
        // Slider clicks carry the value to set. The first two are read back from PlayerPrefs, and
        // the music one from the reloaded slider in Commands.Look.
        Do("click English", "click Settings", "click MasterVolume 0.5", "click SoundsVolume 1", "click MusicVolume 0.2");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MasterVolume"));
        Assert.Equal(1f, PlayerPrefs.GetFloat("SoundsVolume"));
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click Settings");
        Assert.Contains("MusicVolume (0, 0) 0.2", Commands.Look());
        Do("click SettingsBack", "click Play", "press InventoryOpen");
        // Sound9 plays at 0.5, matching the stored master volume, once the inventory opens.
        Assert.Equal(0.5f, Commands.Find("Sound9").GetComponent<AudioSource>().volume);
    }

    [Fact]
    public void MenuLanguageChange_RewritesPercentages()
    {
        Start();
        // Own score 1 alone on the board gives achievement 7 a 100% share, so only the wording
        // changes between languages.
        LeaderboardsService.Instance.Boards["achievements"][AuthenticationService.Instance.PlayerId] = 1;
        Do("click English");
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click Settings", "click SettingsRussian", "click SettingsBack", "click Achievements");
        Assert.Equal("Это достижение есть у 100% игроков", Text("Achievement7Percentage"));
        Do("click AchievementsBack", "click Settings", "click SettingsEnglish", "click SettingsBack", "click Achievements");
        Assert.Equal("100% of players have this achievement", Text("Achievement7Percentage"));
        // The default 1 passed to GetInt would show if choosing English had stored nothing.
        Assert.Equal(0, PlayerPrefs.GetInt("Language", 1));
    }

    [Fact]
    public void AchievementsPanel_OwnSharesAllPagesShownOnError()
    {
        Start();
        var board = LeaderboardsService.Instance.Boards["achievements"];
        board[AuthenticationService.Instance.PlayerId] = 1;
        board["other"] = 11;
        // Twelve entries in all. Scores are eight decimal digits, one per achievement: 1
        // (00000001) holds 7, and 11 (00000011) holds 6 and 7. That gives 7 at 12/12 = 100%, 6 at
        // 1/12 = 8.3, cut to 8%, and 0 at 0%.
        for (var i = 0; i < 10; i++) board["p" + i] = 1;
        Do("click English");
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click Achievements");
        Assert.True(Shown("Achievement7Completed") && Shown("Achievement6Locked"));
        Assert.False(Shown("Achievement7Locked") || Shown("Achievement6Completed") || Shown("LoadingPlaceholder"));
        Assert.Equal("100% of players have this achievement", Text("Achievement7Percentage"));
        Assert.Equal("8% of players have this achievement", Text("Achievement6Percentage"));
        Assert.Equal("0% of players have this achievement", Text("Achievement0Percentage"));
        // With services unreachable the panel still opens and no loading placeholder remains.
        UnityServices.Reachable = false;
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click Achievements");
        Assert.True(Shown("Panel"));
        Assert.False(Shown("LoadingPlaceholder"));
    }

    [Fact]
    public void AchievementUnlock()
    {
        StartGame();
        Do("touch WillStatue");
        // Achievement 0 is the leading digit of eight, so unlocking it adds 10000000.
        Assert.Equal(10000000, Score);
        Assert.Equal(1, Playing(2));
        Assert.Equal("Achievement 0 unlocked", Text("AchievementIndicator0(Clone)"));
    }

    /// <summary>
    /// Own score 101 holds achievements 5 and 7 before the will statue unlocks 0; two other players.
    /// </summary>
    [Fact]
    public void AchievementDigits_SharesRounded()
    {
        Start();
        var board = LeaderboardsService.Instance.Boards["achievements"];
        board[AuthenticationService.Instance.PlayerId] = 101;
        board["b"] = 101;
        board["c"] = 1;
        Do("click English", "click Play", "touch WillStatue");
        // 101 + 10000000 = 10000101: achievement 0 is added beside the 5 and 7 already held.
        Assert.Equal(10000101, Score);
        SceneManager.LoadScene("Menu");
        Engine.Seconds(1);
        Do("click Achievements");
        Assert.True(Shown("Achievement0Completed") && Shown("Achievement1Locked"));
        // Shares over three entries are rounded down: 1/3 shows 33 and 2/3 shows 66, not 67.
        Assert.Equal("33% of players have this achievement", Text("Achievement0Percentage"));
        Assert.Equal("66% of players have this achievement", Text("Achievement5Percentage"));
        Assert.Equal("100% of players have this achievement", Text("Achievement7Percentage"));
    }

    /// <summary>
    /// Achievement 0 again, called as InventoryController does; the own entry is changed once the
    /// repeat has read it, so an upload would overwrite it.
    /// </summary>
    [Fact]
    public void RepeatUnlock_DoesNothing()
    {
        StartGame();
        Do("touch WillStatue", "wait 1");
        AchievementCollect.Instance.CompleteAchievementAsync(0);
        // One frame lets the repeat read the board before the own entry is set to 1.
        Engine.Frame();
        LeaderboardsService.Instance.Boards["achievements"][AuthenticationService.Instance.PlayerId] = 1;
        Engine.Seconds(1);
        // Score stays at the 1 written afterwards, so the repeat uploaded nothing. It plays no
        // sound and adds no second indicator, since the split gives two parts for one clone.
        Assert.Equal(1, Score);
        Assert.Equal(0, Playing(2));
        Assert.Equal(2, Commands.Look().Split("AchievementIndicator0(Clone)").Length);
    }
}
