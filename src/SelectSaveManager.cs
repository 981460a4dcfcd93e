using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the current save slot and reads and writes its data as the PlayerPrefs keys
/// "Slot{slot}{key}" that MenuManager shows and wipes.
/// </summary>
public class SelectSaveManager : Singleton<SelectSaveManager> {
    private int slot;

    private void Awake () {
        base.Awake();
        slot = PlayerPrefs.GetInt("Slot", 0);
        StartCoroutine(SendLoadInformation());
        Debug.Log("Saves initialized");
    }

    private static IEnumerator SendLoadInformation () {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }

    public void ChangeSlot (int newSlot) => slot = newSlot;

    /// <summary>
    /// Values are read from PlayerPrefs at every call, so after the menu rewrites a slot's keys
    /// only saving them is left.
    /// </summary>
    public void DataChanged () => PlayerPrefs.Save();

    public string GetString (string key, string defaultValue) => PlayerPrefs.GetString($"Slot{slot}{key}", defaultValue);

    public void SetString (string key, string value) => PlayerPrefs.SetString($"Slot{slot}{key}", value);

    public int GetInt (string key, int defaultValue = 0) => PlayerPrefs.GetInt($"Slot{slot}{key}", defaultValue);

    public void SetInt (string key, int value) => PlayerPrefs.SetInt($"Slot{slot}{key}", value);
}
