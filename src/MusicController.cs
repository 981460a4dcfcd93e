/*
 * Plays background music by choosing random clips from inspector-set groups and fading around each
 * track change. Update counts timer down from the clip length and scales volume by min(1, timer,
 * time played), which gives a one-second fade-in and fade-out. With one second left, Update calls
 * NewTrack. NewTrack sets timer to 1 so the track fades out, then starts a clip from the target
 * group. Volume comes from the MusicVolume and MasterVolume PlayerPrefs values, halved.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class MusicController : Singleton<MusicController>
{
    [System.Serializable]
    public struct AudioClipArray
    {
        public AudioClip[] clips;
    }

    /// <summary>
    /// Awake plays from index 0, so that group must exist and hold at least one clip.
    /// </summary>
    [SerializeField] private AudioClipArray[] AudioClipArrays;

    private int targetMusicArrayID = 0;
    public int TargetMusicArrayID
    {
        get { return targetMusicArrayID; }
        set
        {
            // Out-of-range values, and unchanged ones while no change waits, are ignored. A negative
            // value would pass this check and fail later at indexing.
            if (value < AudioClipArrays.Length && (value != targetMusicArrayID || NewMusicCoroutine != null))
            {
                NewTrack(value);
                Debug.Log($"Changed music type: {value}. Waiting 1s for music to end...");
            }
        }
    }

    /// <summary>
    /// Non-null while a track change is waiting. While it is set, Update starts no other change and
    /// the setter accepts a repeated value.
    /// </summary>
    private Coroutine NewMusicCoroutine;
    private AudioSource audioSource;
    private float music_volume;

    /// <summary>
    /// timer is the seconds left in the clip and max_timer is the clip length, so max_timer - timer
    /// is the time already played.
    /// </summary>
    private float timer, max_timer;

    public void Pause()
    {
        audioSource.Pause();
        // With the default values this is 0.5 × 0.8 × 0.5 = 0.2.
        music_volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f) * PlayerPrefs.GetFloat("MasterVolume", 0.8f)*0.5f;
        audioSource.volume = music_volume;
    }

    public void Resume()
    {
        music_volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f) * PlayerPrefs.GetFloat("MasterVolume", 0.8f) * 0.5f;
        audioSource.volume = music_volume;
        audioSource.UnPause();
    }

    public void SetNewMusicVolume()
    {
        music_volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f) * PlayerPrefs.GetFloat("MasterVolume", 0.8f) * 0.5f;
        audioSource.volume = music_volume;
        Debug.Log($"Music volume was changed. New volume: {music_volume}");
    }
    private void Awake()
    {
        base.Awake();
        audioSource = GetComponent<AudioSource>();
        music_volume = PlayerPrefs.GetFloat("MusicVolume", 0.5f) * PlayerPrefs.GetFloat("MasterVolume", 0.8f) * 0.5f;
        audioSource.volume = music_volume;
        AudioClipArray array = AudioClipArrays[0];
        AudioClip clip = array.clips[Random.Range(0, array.clips.Length)];
        audioSource.clip = clip;        
        audioSource.Play();
        Debug.Log(clip.name);
        timer = max_timer = clip.length;
        StartCoroutine(MusicLoadingCompleted());
        Debug.Log("Music initialized");
    }
    private void Update()
    {
        timer -= Time.deltaTime;
        // For a 60 s clip, the factor is 0.5 after 0.5 s played, 1 in mid-clip, and 0.3 with 0.3 s
        // left.
        audioSource.volume = Mathf.Min(1, timer, max_timer - timer) * music_volume;
        if (timer <= 1 && NewMusicCoroutine == null)
        {
            NewTrack(targetMusicArrayID);
        }
    }
    private void NewTrack(int newMusicType)
    {
        if (NewMusicCoroutine != null)
            StopCoroutine(NewMusicCoroutine);
        timer = 1;
        NewMusicCoroutine = StartCoroutine(UpdateTrackTypeAfter(1, newMusicType));
    }
    private IEnumerator UpdateTrackTypeAfter(float delay, int newMusicType)
    {
        // NewTrack passes 1s, the length of the fade-out that Update runs meanwhile.
        yield return new WaitForSeconds(delay);
        UpdateTrackType(newMusicType);
        NewMusicCoroutine = null;
    }
    private void UpdateTrackType(int newMusicArray)
    {
        AudioClip currentClip = audioSource.clip;

        AudioClipArray array = AudioClipArrays[newMusicArray];
        AudioClip newClip = array.clips[Random.Range(0, array.clips.Length)];

        // Repeating the same clip is avoided only when the group is unchanged, because
        // targetMusicArrayID is updated below. A group switch may pick any clip, and a group with
        // one clip repeats it.
        if (newMusicArray == targetMusicArrayID)
        {
            while (newClip == currentClip && array.clips.Length > 1)
            {
                newClip = array.clips[Random.Range(0, array.clips.Length)];
            }

        }
        timer = max_timer = newClip.length;
        audioSource.clip = newClip;

        audioSource.Play();
        targetMusicArrayID = newMusicArray;
    }
    /// <summary>
    /// Adds 0.1 to the intro loading progress once IntroInitializeController exists.
    /// </summary>
    static private IEnumerator MusicLoadingCompleted()
    {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);

        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
