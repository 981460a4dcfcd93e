/*
 * Gives a UI element hover and press feedback: sounds, a highlighter object with an animator, and
 * a scale that eases between 1 and 1.1. Pointer events set the hover flag and the highlighter, and
 * Update turns the flag into scale each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonInteractionController : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
    #region variables
    [SerializeField] private GameObject highlighter;

    private Animator highlighterAnim;

    private bool isMouseOver;
    #endregion

    private void Start()
    {
        highlighterAnim = highlighter?.GetComponent<Animator>();
        isMouseOver = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
        Singleton<SoundsController>.Instance.SpawnNewSound(0, true, rndPitchMin: 0.95f, rndPitchMax: 1.05f);
        highlighter?.SetActive(true);
        // Setting the animator speed to the inverse of the time scale keeps the highlighter at
        // normal pace when game time is slowed; a time scale of 0.5 gives speed 2.
        if (highlighterAnim != null) highlighterAnim.speed = 1 / Time.timeScale;
        highlighterAnim?.SetBool("Pressed", false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Singleton<SoundsController>.Instance.SpawnNewSound(1, true, rndPitchMin: 0.95f, rndPitchMax: 1.05f);
        highlighter?.SetActive(true);
        if (highlighterAnim != null) highlighterAnim.speed = 1 / Time.timeScale;
        highlighterAnim?.SetBool("Pressed", true);
        StartCoroutine(HidehighlighterCor());
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOver = false;
        highlighter?.SetActive(false);
    }

    private void OnDisable()
    {
        isMouseOver = false;
        transform.localScale = new Vector3(1, 1, 1);
        if (highlighterAnim != null) highlighterAnim.speed = 1 / Time.timeScale;
        highlighter?.SetActive(false);
    }

    private void Update()
    {
        // Scale moves half a unit per unscaled second, so going from 1 to 1.1 takes 0.2 seconds
        // whatever the time scale.
        var scale = Mathf.Clamp(transform.localScale.x + Time.unscaledDeltaTime / 2 * (isMouseOver ? 1 : -1), 1, 1.1f);
        
        transform.localScale = new Vector3(scale, scale, scale);
    }

    private System.Collections.IEnumerator HidehighlighterCor()
    {
        // The press highlight hides after ten sixtieths of a second of scaled time.
        yield return new WaitForSeconds(10f / 60);
        highlighter?.SetActive(false);
    }
}
