/*
 * Runs the main menu scene. On start it shows either the first-run language picker or the main
 * panel, fills five save-slot summaries from PlayerPrefs and loads the volume sliders. Button
 * handlers share one isTransitioning flag. Each guarded handler sets the flag and enables FadeOut,
 * then a coroutine swaps panels after 0.25 s, shows FadeIn, and clears the flag 0.25 s later. Save
 * data lives in PlayerPrefs keys named "Slot" plus a slot index plus a field, such as
 * Slot2Inventory. SelectSlot stores the chosen index under "Slot", and ConfirmClearSlot rewrites
 * every per-slot key to its starting value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Inspector-filled widgets for one save slot's summary. WillIcons needs at least five entries
    /// because Start and ConfirmClearSlot index 0 to 4.
    /// </summary>
    [System.Serializable]
    public struct SaveSlot
    {
       public GameObject[] WillIcons;
        public GameObject currentIndicator;
        public TextMeshProUGUI moneyText;
        public GameObject gameCompletedIcon;
    }

    /// <summary>
    /// True while a fade is running, so guarded buttons return early and a second click cannot
    /// start overlapping coroutines. SelectSlot, ClearSlot, UndoClearSlot, Quit and UndoQuit do not
    /// look at it.
    /// </summary>
    private bool isTransitioning = false;
    [Header("General Panels")]
    [SerializeField] private GameObject FadeIn, FadeOut;

    [SerializeField] private GameObject MainPanel, SelectSavePanel, SettingsPanel, AchievementsPanel, AboutPanel, QuitConfirmation, WhiteFadeIn;

    [Header("Settings Panel")]
    [SerializeField] private Slider MasterVolumeSlider, SoundsSlider, MusicSlider;
    private SoundsController soundsController;
    private MusicController musicController;

    [Header("Save Panel")]
    [SerializeField]
    private SaveSlot[] slots = new SaveSlot[5];
    private int currentSlot = 0;
    [SerializeField]
    private TextMeshProUGUI[] percentageTexts = new TextMeshProUGUI[8];

    /// <summary>
    /// Slot chosen by ClearSlot and held until the user confirms or cancels. ConfirmClearSlot wipes
    /// this slot, not currentSlot.
    /// </summary>
    private int currentClearSlot;

    [SerializeField]
    private GameObject MainSavesPlaceholder, ClearSlotConfirmation;

    [Header("STARTLangSelect Panels")]
    [SerializeField] private GameObject STARTLanguageSelectPanel;

    private void Start()
    {
        ClearSlotConfirmation.SetActive(false);
        QuitConfirmation.SetActive(false);

        // FirstLoad defaults to 1, so a fresh install opens on the language picker.
        // STARTSelectLanguage writes 0, so later launches open the main panel.
        if (PlayerPrefs.GetInt("FirstLoad", 1) == 1)
        {
            STARTLanguageSelectPanel.SetActive(true);
            MainPanel.SetActive(false);
        }
        else
        {
            STARTLanguageSelectPanel.SetActive(false);
            MainPanel.SetActive(true);
        }

        isTransitioning = false;

        FadeOut.SetActive(false);
        // Arriving straight from the Initialization scene uses the white fade, while any other
        // previous scene uses FadeIn. isTransitioning stays true until StartFadingIn clears it
        // after 0.5 s.
        WhiteFadeIn.SetActive(Singleton<SceneController>.Instance.LastActiveScene == "Initialization");
        FadeIn.SetActive(Singleton<SceneController>.Instance.LastActiveScene != "Initialization");
        isTransitioning = true;

        StartCoroutine(StartFadingIn());

        SelectSavePanel.SetActive(false);
        SettingsPanel.SetActive(false);
        AchievementsPanel.SetActive(false);
        AboutPanel.SetActive(false);

        soundsController = Singleton<SoundsController>.Instance;
        musicController = Singleton<MusicController>.Instance;
        // Asks MusicController for clip group 0. Its setter ignores the request when group 0 is
        // already the target and no change is pending.
        musicController.TargetMusicArrayID = 0;

        currentSlot = PlayerPrefs.GetInt("Slot", 0);
        for (int i = 0; i < 5; i++)
        {
            if (currentSlot == i)
                slots[i].currentIndicator.SetActive(true);
            else
                slots[i].currentIndicator.SetActive(false);

            // Inventory is three "|"-separated fields, and the first is shown as money. For
            // example, "120|3|1" shows 120, and a missing key falls back to "0|0|0", which shows
            // 0.
            slots[i].moneyText.text = PlayerPrefs.GetString(string.Format("Slot{0}Inventory", i), "0|0|0").Split("|")[0];
            slots[i].gameCompletedIcon.SetActive(PlayerPrefs.GetInt(string.Format("Slot{0}GameCompleted", i), 0) == 1);
            // CollectedWills is a string of '0' and '1' read right to left: icon j uses character
            // 4 - j. So "00001" lights only icon 0 and "10000" only icon 4. The string must have
            // at least five characters.
            string wills = PlayerPrefs.GetString(string.Format("Slot{0}CollectedWills", i), "00000");
            for (int j = 0; j <= 4; j++)
                slots[i].WillIcons[j].SetActive(wills[4 - j] == '1');
        }

        // Values are assigned before the listeners are added, so loading the stored volumes does
        // not call ChangeVolume.
        MasterVolumeSlider.value = PlayerPrefs.GetFloat("MasterVolume", 0.8f);
        SoundsSlider.value = PlayerPrefs.GetFloat("SoundsVolume", 0.5f);
        MusicSlider.value = PlayerPrefs.GetFloat("MusicVolume", 0.5f);
        MasterVolumeSlider.onValueChanged.AddListener(ChangeVolume);
        SoundsSlider.onValueChanged.AddListener(ChangeVolume);
        MusicSlider.onValueChanged.AddListener(ChangeVolume);
    }

    /// <summary>
    /// Handler for the first-run picker. It stores the language, writes FirstLoad = 0 so the picker
    /// is skipped on later launches, and starts the fade to the main panel.
    /// </summary>
    public void STARTSelectLanguage(int lang)
    {
        isTransitioning = true;
        Singleton<LanguageController>.Instance.Language = lang;
        PlayerPrefs.SetInt("FirstLoad", 0);
        FadeOut.SetActive(true);
        StartCoroutine(STARTLangSelectConfirmed());
    }

    /// <summary>
    /// Choosing the slot that is already current does nothing. Otherwise the indicator moves,
    /// SelectSaveManager is told the new index, and the index is saved under "Slot" for Start to
    /// read on the next visit.
    /// </summary>
    public void SelectSlot(int slotID)
    {
        if (currentSlot != slotID)
        {
            slots[currentSlot].currentIndicator.SetActive(false);
            slots[slotID].currentIndicator.SetActive(true);

            currentSlot = slotID;
            Singleton<SelectSaveManager>.Instance.ChangeSlot(currentSlot);
            PlayerPrefs.SetInt("Slot", currentSlot);
        }
    }

    /// <summary>
    /// Only records the slot and opens the confirmation. Nothing is deleted until ConfirmClearSlot
    /// runs.
    /// </summary>
    public void ClearSlot(int slotID)
    {
        currentClearSlot = slotID;
        ClearSlotConfirmation.SetActive(true);
        MainSavesPlaceholder.SetActive(false);
    }

    /// <summary>
    /// Writes the starting value to every per-slot key of currentClearSlot. Collected lists become
    /// empty, all eight heavy-object positions become "|", all nine dialogue flags and
    /// GameCompleted become 0, health becomes 100, spawn becomes "22|2" and ActiveMapParts becomes
    /// "1". SelectSaveManager is then told via DataChanged.
    /// </summary>
    public void ConfirmClearSlot()
    {
        PlayerPrefs.SetString($"Slot{currentClearSlot}CollectedWills", "00000");
        PlayerPrefs.SetString($"Slot{currentClearSlot}Inventory", "0|0|0");
        PlayerPrefs.SetString($"Slot{currentClearSlot}Spawn", "22|2");
        PlayerPrefs.SetString($"Slot{currentClearSlot}CollectedCoins", "");
        PlayerPrefs.SetString($"Slot{currentClearSlot}CollectedKeys", "");
        PlayerPrefs.SetString($"Slot{currentClearSlot}CollectedPotions", "");
        PlayerPrefs.SetString($"Slot{currentClearSlot}OpenedDoors", "");
        PlayerPrefs.SetString($"Slot{currentClearSlot}Hints", "00000000000");

        //HeavyObjects
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_0", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_1", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_2", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_3", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_4", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_5", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_6", "|");
        PlayerPrefs.SetString($"Slot{currentClearSlot}HeavyPos_7", "|");

        PlayerPrefs.SetString($"Slot{currentClearSlot}ActiveMapParts", "1");

        PlayerPrefs.SetInt($"Slot{currentClearSlot}TargetWill", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Health", 100);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}HaveDocs", 0);

        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_0", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_1", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_2", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_3", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_4", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_5", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_6", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_7", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}Dialogue_8", 0);
        PlayerPrefs.SetInt($"Slot{currentClearSlot}GameCompleted", 0);

        Singleton<SelectSaveManager>.Instance.DataChanged();

        // The summary widgets are set directly to what Start would show for these defaults: money
        // 0, no will icons, not completed.
        slots[currentClearSlot].moneyText.text = "0";
        for (int i = 0; i < 5; i++)
            slots[currentClearSlot].WillIcons[i].SetActive(false);
        slots[currentClearSlot].gameCompletedIcon.SetActive(false);

        ClearSlotConfirmation.SetActive(false);
        MainSavesPlaceholder.SetActive(true);
    }

    /// <summary>
    /// Closes the confirmation without touching PlayerPrefs. currentClearSlot keeps its value until
    /// the next ClearSlot.
    /// </summary>
    public void UndoClearSlot()
    {
        ClearSlotConfirmation.SetActive(false);
        MainSavesPlaceholder.SetActive(true);
    }

    void OnGUI()
    { 
    }

    /// <summary>
    /// Shared listener for all three sliders. The float argument is ignored, and all three slider
    /// values are saved each time. MusicController.SetNewMusicVolume reads the volumes back from
    /// PlayerPrefs, so the writes come before the controller calls.
    /// </summary>
    public void ChangeVolume(float new_volume = 0f)
    {
        PlayerPrefs.SetFloat("MasterVolume", MasterVolumeSlider.value);
        PlayerPrefs.SetFloat("SoundsVolume", SoundsSlider.value);
        PlayerPrefs.SetFloat("MusicVolume", MusicSlider.value);
        soundsController.SetNewSoundsVolume();
        musicController.SetNewMusicVolume();
    }

    /// <summary>
    /// Unlike STARTSelectLanguage, this also rebuilds the achievement percentage lines for the new
    /// language.
    /// </summary>
    public void ChangeLanguage(int lang)
    {
        Singleton<LanguageController>.Instance.Language = lang;
        ChangeLanguageForAchievementPercentages(lang);
    }

    /// <summary>
    /// Keeps the first space-separated word containing '%' and places it in the English sentence
    /// for lang 0 or the Russian sentence for any other value. For example, "42% of players have
    /// this achievement" with lang 1 becomes the Russian line with "42%". If no word has '%', "0"
    /// is used.
    /// </summary>
    private void ChangeLanguageForAchievementPercentages(int lang)
    {
        foreach (TextMeshProUGUI textMesh in percentageTexts)
        {
            string percentageText = "0";
            foreach (string word in textMesh.text.Split(' '))
            {
                if (word.Contains('%'))
                {
                    percentageText = word;
                    break;
                }
            }
            textMesh.text = (lang == 0) ?
                percentageText + " of players have this achievement":
                    "Это достижение есть у " + percentageText + " игроков";

        }
    }

    /// <summary>
    /// After the 0.25 s fade-out, StartGame asks SceneController for the Game scene.
    /// </summary>
    public void Play()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Used from every sub-panel. BackToMainPage hides all four sub-panels, so it does not need to
    /// know which one was open.
    /// </summary>
    public void Back()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(BackToMainPage());
    }

    public void SelectSave()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(SaveSelected());
    }

    public void Settings()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(SettingsSelected());
    }

    public void Achievements()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(AchievementsSelected());
    }

    public void About()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(AboutSelected());
    }

    public void UndoQuit()
    {
        QuitConfirmation.SetActive(false);
        MainPanel.SetActive(true);
    }

    public void ConfirmQuit()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        StartCoroutine(QuitYes());
    }

    /// <summary>
    /// Quit and UndoQuit only swap the confirmation and the main panel, with no fade. ConfirmQuit
    /// runs the guarded fade before Application.Quit.
    /// </summary>
    public void Quit()
    {
        QuitConfirmation.SetActive(true);
        MainPanel.SetActive(false);
    }

    #region FadeCoroutines

    /// <summary>
    /// Input stays blocked for the first 0.5 s of the opening fade. WhiteFadeIn is destroyed 0.5 s
    /// later whether or not it was shown.
    /// </summary>
    IEnumerator StartFadingIn()
    {
        yield return new WaitForSeconds(0.5f);
        isTransitioning = false;
        yield return new WaitForSeconds(0.5f);
        Destroy(WhiteFadeIn);
    }

    /// <summary>
    /// Two-step transition: after 0.25 s of FadeOut the panels are swapped behind FadeIn, and the
    /// follow-up coroutine clears the flag and hides FadeIn 0.25 s later. BackToMainPage and the
    /// other Selected coroutines follow the same pattern.
    /// </summary>
    IEnumerator STARTLangSelectConfirmed()
    {
        yield return new WaitForSeconds(0.25f);
        FadeIn.SetActive(true);

        STARTLanguageSelectPanel.SetActive(false);
        MainPanel.SetActive(true);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToMainPageFromSTARTLangSelect());
    }

    IEnumerator CompleteTransitionToMainPageFromSTARTLangSelect()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);    
    }

    /// <summary>
    /// Assigning SceneController.ActiveScene is how a scene change is requested, as PauseController
    /// does with "Menu".
    /// </summary>
    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        Singleton<SceneController>.Instance.ActiveScene = "Game";
    }

    IEnumerator BackToMainPage()
    {
        yield return new WaitForSeconds(0.25f);

        FadeIn.SetActive(true);
        MainPanel.SetActive(true);
        SelectSavePanel.SetActive(false);
        SettingsPanel.SetActive(false);
        AchievementsPanel.SetActive(false);
        AboutPanel.SetActive(false);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToMainPage());
    }

    IEnumerator CompleteTransitionToMainPage()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);
    }

    IEnumerator SaveSelected()
    {
        yield return new WaitForSeconds(0.25f);

        FadeIn.SetActive(true);
        MainPanel.SetActive(false);
        SelectSavePanel.SetActive(true);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToSaveSelected());
    }

    IEnumerator CompleteTransitionToSaveSelected()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);
    }

    IEnumerator SettingsSelected()
    {
        yield return new WaitForSeconds(0.25f);

        FadeIn.SetActive(true);
        MainPanel.SetActive(false);
        SettingsPanel.SetActive(true);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToSettings());
    }

    IEnumerator CompleteTransitionToSettings()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);
    }

    IEnumerator AchievementsSelected()
    {
        yield return new WaitForSeconds(0.25f);

        FadeIn.SetActive(true);
        MainPanel.SetActive(false);
        AchievementsPanel.SetActive(true);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToAchievements());
    }

    IEnumerator CompleteTransitionToAchievements()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);
    }

    IEnumerator AboutSelected()
    {
        yield return new WaitForSeconds(0.25f);

        FadeIn.SetActive(true);
        MainPanel.SetActive(false);
        AboutPanel.SetActive(true);

        FadeOut.SetActive(false);
        StartCoroutine(CompleteTransitionToAbout());
    }

    IEnumerator CompleteTransitionToAbout()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        FadeIn.SetActive(false);
    }

    /// <summary>
    /// Application.Quit has no effect inside the Unity editor, so there the menu stays open with
    /// input enabled again.
    /// </summary>
    IEnumerator QuitYes()
    {
        yield return new WaitForSeconds(0.25f);
        isTransitioning = false;
        Application.Quit();
    }
    #endregion
}
