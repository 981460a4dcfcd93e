/*
 * Pauses and resumes gameplay from the pause panel, and can leave for the menu scene. Pause closes
 * the inventory, pauses and quiets the music, swaps panels, nearly stops time and locks player
 * movement. Resume undoes these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseController : MonoBehaviour
{
    private PlayerController player;
    [SerializeField] private GameObject PausePanel;
    [SerializeField] private GameObject MainPanel;
    [SerializeField] private GameObject FadeOut;
    private bool isTransitioning;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        isTransitioning = false;
    }

    public void Pause()
    {
        if (!player.canMove || player.isTransitioning)
            return;

        InventoryController.Instance.CloseInventory();

        Singleton<MusicController>.Instance.Pause();

        PausePanel.SetActive(true);
        MainPanel.SetActive(false);
        // timeScale is made tiny rather than 0 because BackToMenu divides by it and multiplies its
        // wait by it.
        Time.timeScale = 0.000001f;
        player.canMove = false;
        isTransitioning = false;
    }

    public void BackToMenu()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        FadeOut.SetActive(true);
        Singleton<MusicController>.Instance.Resume();
        // Speeding the animator by 1/timeScale, and waiting 0.25 × timeScale scaled seconds, makes
        // both the fade and the delay last about 0.25 real seconds.
        FadeOut.GetComponent<Animator>().speed = 1 / Time.timeScale;
        StartCoroutine(ToMenuAfterDelay());      
    }

    IEnumerator ToMenuAfterDelay()
    {
        yield return new WaitForSeconds(0.25f * Time.timeScale);
        Time.timeScale = 1f;
        Singleton<SceneController>.Instance.ActiveScene = "Menu";
    }

    public void Resume()
    {
        if (isTransitioning)
            return;
        isTransitioning = true;

        Time.timeScale = 1f;        

        Singleton<MusicController>.Instance.Resume();

        MainPanel.SetActive(true);
        PausePanel.SetActive(false);
        player.canMove = true;
    }
}
