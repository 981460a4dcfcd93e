/*
 * Switches the camera's confining area, the visible tilemap and the music when the player enters a
 * boundary trigger that isn't the current one. The player's stage-change handler is wired in
 * Start, so objects tagged Player and CinemachineCamera must exist by then.
 */
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;

public class CinemachineCameraBoundriesController : MonoBehaviour
{
    UnityEvent onBoundryChange = new UnityEvent();
    #region variables

    [SerializeField] private Collider2D attachedBoudry;

    [SerializeField] public int musicChangeID;
    private CinemachineConfiner2D cinemachineConfiner;

    #endregion
    
    void Start()
    {
        cinemachineConfiner = GameObject.FindGameObjectWithTag("CinemachineCamera").GetComponent<CinemachineConfiner2D>();
        
        onBoundryChange.AddListener(GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().OnStageChanged);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Comparing against the current shape stops re-entry into the active area from
        // retriggering the music, the stage event or the swap.
        if (other.gameObject.CompareTag("Player") && cinemachineConfiner.BoundingShape2D != attachedBoudry)
        {
            Singleton<MusicController>.Instance.TargetMusicArrayID = musicChangeID;

            StartCoroutine(WaitCor());

            onBoundryChange.Invoke();
        }
    }

    private System.Collections.IEnumerator WaitCor()
    {
        // Waits about a quarter second before swapping tilemaps and bounds, so music and the
        // player's stage event go first; a second entry in that time finds the swap done.
        yield return new WaitForSeconds(0.255f);
        if (cinemachineConfiner.BoundingShape2D == attachedBoudry) yield break;
        
        attachedBoudry.gameObject.GetComponent<ConfinerID>().AttachedTilemap.SetActive(true);
        cinemachineConfiner.BoundingShape2D.gameObject.GetComponent<ConfinerID>().AttachedTilemap.SetActive(false);
        
        cinemachineConfiner.BoundingShape2D = attachedBoudry;
        
        CinemachinePositionComposer positionComposer = cinemachineConfiner.gameObject.GetComponent<CinemachinePositionComposer>();
        var cachedDamping = positionComposer.Damping;
        // Damping is zeroed for about half a second so the camera jumps straight into the new
        // bounds instead of gliding; the cached value is then restored.
        positionComposer.Damping = Vector3.zero;
            yield return new WaitForSeconds(0.49f);
        positionComposer.Damping = cachedDamping;
    }
}
