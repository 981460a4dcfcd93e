using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens scenes by name and remembers which scene was open before.
/// </summary>
public class SceneController : Singleton<SceneController> {
    /// <summary>
    /// The scene open when ActiveScene was last set; MenuManager picks its fade by it.
    /// </summary>
    public string LastActiveScene { get; private set; }

    /// <summary>
    /// Reads the open scene's name. Setting it loads the named scene, which opens at the end of
    /// the frame.
    /// </summary>
    public string ActiveScene {
        get => SceneManager.GetActiveScene().name;
        set {
            LastActiveScene = ActiveScene;
            SceneManager.LoadScene(value);
        }
    }

    private void Awake () {
        base.Awake();
        StartCoroutine(SendLoadInformation());
        Debug.Log("Scenes initialized");
    }

    private static IEnumerator SendLoadInformation () {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
