using System.Collections;
using UnityEngine;

/// <summary>
/// Plays sound clips by ID, each on its own object that is destroyed when the clip ends.
/// </summary>
public class SoundsController : Singleton<SoundsController>
{
    [SerializeField] private AudioClip[] sounds;

    private float sounds_volume;

    private void Awake()
    {
        base.Awake();
        SetNewSoundsVolume();
        StartCoroutine(SoundsLoadingCompleted());
        Debug.Log("Sounds initialized");
    }

    /// <summary>
    /// Sounds play at sounds times master volume. With the defaults that is 0.5*0.8 = 0.4.
    /// </summary>
    public void SetNewSoundsVolume()
    {
        sounds_volume = PlayerPrefs.GetFloat("SoundsVolume", 0.5f) * PlayerPrefs.GetFloat("MasterVolume", 0.8f);
    }

    /// <summary>
    /// The pitch is picked at random between the two bounds.
    /// </summary>
    public void SpawnNewSound(int sound, float randomLightPitch, float randomHighPitch)
    {
        AudioClip clip = sounds[sound];
        GameObject soundObject = new GameObject(clip.name);
        AudioSource audioSource = soundObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.pitch = Random.Range(randomLightPitch, randomHighPitch);
        audioSource.volume = sounds_volume;
        audioSource.Play();
        StartCoroutine(DestroyAfter(soundObject, clip.length));
    }

    /// <summary>
    /// Without randomPitch the sound plays at pitch 1.
    /// </summary>
    public void SpawnNewSound(int sound, bool randomPitch, float rndPitchMin, float rndPitchMax)
    {
        SpawnNewSound(sound, randomPitch ? rndPitchMin : 1, randomPitch ? rndPitchMax : 1);
    }

    private static IEnumerator DestroyAfter(GameObject soundObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(soundObject);
    }

    static private IEnumerator SoundsLoadingCompleted()
    {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);

        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }
}
