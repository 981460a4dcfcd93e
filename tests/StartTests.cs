/*
 * Checks startup from the Initialization scene: its loading delay and slider, the switch to Menu
 * with menu music, the offline branch, and a language choice kept across restarts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartTests : Harness
{
    /// <summary>
    /// Start() hooks the scene builder; then Initialization is opened again and watched.
    /// </summary>
    [Fact]
    public void StartAndLoading()
    {
        Start();
        Engine.Reset();
        SceneManager.LoadScene("Initialization");
        Engine.Seconds(1);
        var music = Singleton<MusicController>.Instance.GetComponent<AudioSource>();
        // In the first second music is silent and the slider hidden, while clip 8 plays once.
        Assert.False(music.isPlaying);
        Assert.False(Shown("InitializeSlider"));
        Assert.Equal(1, Playing(8));
        Engine.Seconds(1.1f);
        // After 2.1 s the slider shows partway, below 0.99, before Menu loads a second later.
        Assert.InRange(Commands.Find("InitializeSlider").GetComponent<Slider>().value, 0, 0.99f);
        Engine.Seconds(1);
        Assert.Equal("Menu", Scene);
        // The menu music is one of the numbered Menu clips, at a one-digit volume.
        Assert.Matches("\nMusic \"Menu\\d\" volume \\d", Commands.Look());
    }

    [Fact]
    public void OfflineStart()
    {
        Start(online: false);
        Assert.Equal("Initialization", Scene);
        Assert.True(Shown("LeaderboardErrorInitialize"));
        Assert.True(Commands.Find("InitializeSlider").GetComponent<Slider>().value < 1);
        Do("click ContinueOffline", "click English", "click Achievements");
        Assert.Equal("Menu", Scene);
        // Offline the Achievements button is not interactable, so its click opens no panel.
        Assert.False(Commands.Find("Achievements").GetComponent<Button>().interactable);
        Assert.False(Shown("AchievementsPanel"));
        Start(online: false);
        Do("click Quit");
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void LanguagePick_Remembered()
    {
        Start();
        // A fresh start shows the language panel first, with MainPanel hidden until a language is
        // clicked.
        Assert.False(Shown("MainPanel"));
        Do("click Russian");
        Assert.True(Shown("MainPanel"));
        Assert.False(Shown("STARTLanguageSelectPanel"));
        // After a restart the choice is kept, and the Russian share text confirms the stored
        // language.
        Program.Start();
        Assert.False(Shown("STARTLanguageSelectPanel"));
        Assert.True(Shown("MainPanel"));
        Do("click Achievements");
        Assert.Equal("Это достижение есть у 0% игроков", Text("Achievement0Percentage"));
    }
}
