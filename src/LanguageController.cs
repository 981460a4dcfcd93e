using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the chosen language in PlayerPrefs, so the first-run pick still holds after a restart.
/// </summary>
public class LanguageController : Singleton<LanguageController> {
    /// <summary>
    /// 0 is English and 1 Russian; English until a language is picked.
    /// </summary>
    public int Language {
        get => PlayerPrefs.GetInt("Language", 0);
        set => PlayerPrefs.SetInt("Language", value);
    }

    private void Awake () {
        base.Awake();
        StartCoroutine(SendLoadInformation());
        Debug.Log("Language initialized");
    }

    private static IEnumerator SendLoadInformation () {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
