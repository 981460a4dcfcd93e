/*
 * Runs the startup screen. After an intro video plays for introDuration seconds, it shows a
 * loading slider that fills as other systems report shares through AddLoadingPercent. Once the
 * shares total 1.0 and the slider has caught up, it resumes music and switches the scene to Menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

[RequireComponent(typeof(VideoPlayer))]
public class IntroInitializeController : MonoBehaviour {
    public static IntroInitializeController Instance;

    [SerializeField] private Slider initializeSlider;
    [SerializeField] private GameObject LeaderboardErrorInitialize;
    [SerializeField] private float introDuration = 2;

    private bool introEnded;
    private float loadPercent;
    
    public void AddLoadingPercent (float value) {
        StartCoroutine(Routine());
        return;

        // Shares are held until the intro ends; while below half loaded, each one also waits a
        // random 0.05 to 0.25 s before adding.
        IEnumerator<object> Routine () {
            yield return new WaitUntil(() => introEnded);

            if (loadPercent < 0.5f) {
                yield return new WaitForSeconds(Random.Range(0.05f, 0.25f));
            }
            
            loadPercent += value;
            if (loadPercent >= 1.0f) FinishInitializing();
        }
    }

    private void FinishInitializing () {
        StartCoroutine(WaitForPresentation());
        return;

        IEnumerator<object> WaitForPresentation () {
            // Exact equality is reachable because Update clamps the slider to 1.0.
            yield return new WaitUntil(() => initializeSlider.value == 1.0f);

            Singleton<MusicController>.Instance.Resume();
            initializeSlider.gameObject.SetActive(false);
            Singleton<SceneController>.Instance.ActiveScene = "Menu";
        }
    }

    private void Awake () {
        Instance = this;
        StartCoroutine(WaitUntilControllersReady());
        Debug.Log("Intro initialized");
        return;

        IEnumerator<object> WaitUntilControllersReady () {
            yield return new WaitUntil(() => Singleton<SoundsController>.Instance != null);

            Singleton<SoundsController>.Instance.SpawnNewSound(8, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
        }
    }

    private void Start () {
        initializeSlider.gameObject.SetActive(false);
        Singleton<MusicController>.Instance.Pause();
        introEnded = false;
        // Resetting here loses nothing, since shares only add after introEnded turns true later.
        loadPercent = 0.0f;
        initializeSlider.value = 0.0f;
        StartCoroutine(ShowControlsAfterIntro());
        return;

        IEnumerator<object> ShowControlsAfterIntro () {
            yield return new WaitForSeconds(introDuration);
            
            introEnded = true;
            initializeSlider.gameObject.SetActive(true);
            GetComponent<VideoPlayer>().enabled = false;
        }
    }

    private void Update () {
        var current = initializeSlider.value;
        // Moves the slider toward loadPercent at 25·(gap+0.5)² per second, capped at loadPercent
        // and 1. Example: a gap of 0.3 gives 16 per second, about 0.26 in a 16 ms frame.
        initializeSlider.value = Mathf.Min(1.0f, loadPercent, current + Time.deltaTime * 25.0f * (loadPercent - current + 0.5f) * (loadPercent - current + 0.5f));
    }

    public void Quit () => Application.Quit();

    public void ContinueOffline () => Singleton<SceneController>.Instance.ActiveScene = "Menu";

    public void ShowLeaderboardError () => LeaderboardErrorInitialize.SetActive(true);
}
