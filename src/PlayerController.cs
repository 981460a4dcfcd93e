using System.Collections;
using UnityEngine;

/// <summary>
/// Player control for the game scene: moves left and right while allowed, starts at the saved
/// respawn point and keeps the target will.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class PlayerController : MonoBehaviour
{
    #region variables

    /// <summary>
    /// Cleared by dialogues, statues and the pause to hold the player in place.
    /// </summary>
    public bool canMove = true;

    /// <summary>
    /// True while a camera zone swap runs, so PauseController refuses to pause.
    /// </summary>
    public bool isTransitioning;

    [SerializeField] private float movementSpeed = 10f;

    private Rigidbody2D rb;
    private InputHandler inputHandler;
    private SelectSaveManager SaveData;
    private Will targetWill;

    #endregion

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        inputHandler = Singleton<InputHandler>.Instance;
        SaveData = Singleton<SelectSaveManager>.Instance;

        // The respawn point is saved as "x|y" by WillStatueController; "22|2" is a new slot's.
        var spawn = SaveData.GetString("Spawn", "22|2").Split('|');
        transform.position = new Vector3(float.Parse(spawn[0]), float.Parse(spawn[1]), 0);
        targetWill = (Will)SaveData.GetInt("TargetWill");
    }

    private void FixedUpdate()
    {
        // Only horizontal speed is set, so falling is left to the physics.
        rb.linearVelocity = new Vector2(canMove ? inputHandler.MoveInput.x * movementSpeed : 0, rb.linearVelocityY);
    }

    /// <summary>
    /// Called when a camera zone changes; the transition lasts as long as that zone's camera swap.
    /// </summary>
    public void OnStageChanged()
    {
        StartCoroutine(StageChangeCor());
    }

    private IEnumerator StageChangeCor()
    {
        isTransitioning = true;
        // 0.255 s before the bounds swap plus 0.49 s of snapping, as in the zone's WaitCor.
        yield return new WaitForSeconds(0.255f + 0.49f);
        isTransitioning = false;
    }

    /// <summary>
    /// Makes a collected will the target and saves it; returns false when the will is not
    /// collected or is already the target.
    /// </summary>
    public bool SwitchTargetWill(Will will)
    {
        if (!InventoryController.Instance.collectedWills.Contains(will) || targetWill == will)
            return false;

        targetWill = will;
        SaveData.SetInt("TargetWill", (int)will);
        return true;
    }

    /// <summary>
    /// Wills 2, 4 and 5 show hint will + 1 when collected; it is closed once that will is made the
    /// target.
    /// </summary>
    public void HintCloser(Will will)
    {
        if (will == Will.Second || will == Will.Fourth || will == Will.Fifth)
            StartCoroutine(HintCloserCor(will));
    }

    private IEnumerator HintCloserCor(Will will)
    {
        yield return new WaitUntil(() => targetWill == will);
        HintsController.Instance.CloseHint((int)will + 1);
    }
}
