/*
 * Reads gameplay input through the Unity Input System and republishes it as state and events.
 * Awake looks up each named action in one action map of the configured asset. It then hooks
 * callbacks that copy values into the public properties or invoke the UnityEvents, and reports a
 * 0.1 loading share to IntroInitializeController once that controller exists. OnEnable and
 * OnDisable switch the same actions on and off, so readers only see changes while this component
 * is enabled.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class InputHandler : Singleton<InputHandler> {
    [Header("Player Controls Asset")]
    [SerializeField] private InputActionAsset playerControls;

    [Header("Action Map Name")]
    [SerializeField] private string actionMapName = "Player";

    [Header("Action Names")]
    [SerializeField] private string move = "Move";
    [SerializeField] private string jump = "Jump";
    [SerializeField] private string pause = "Pause";
    [SerializeField] private string dash = "Dash";
    [SerializeField] private string upDash = "UpDash";
    [SerializeField] private string inventoryOpen = "InventoryOpen";
    [SerializeField] private string inventoryClose = "InventoryClose";
    [SerializeField] private string interact = "Interact";
    [SerializeField] private string mousePosition = "MousePosition";
    [SerializeField] private string map = "Map";

    private InputAction moveAction;
    private InputAction jumpAction;
    private InputAction pauseAction;
    private InputAction dashAction;
    private InputAction upDashAction;
    private InputAction inventoryOpenAction;
    private InputAction inventoryCloseAction;
    private InputAction interactAction;
    private InputAction mousePositionAction;
    private InputAction mapAction;

    /// <summary>
    /// MoveInput keeps the last performed vector and drops back to zero on cancel, so it reads as
    /// the current direction being held.
    /// </summary>
    public Vector2 MoveInput { get; private set; }
    /// <summary>
    /// These three flags are levels, not one-frame pulses: each turns true when its action is
    /// performed and false only on cancel, so a poller sees true on every frame in between.
    /// </summary>
    public bool PauseTriggered { get; private set; }
    public bool DashTriggered { get; private set; }
    public bool UpDashTriggered { get; private set; }
    /// <summary>
    /// MousePosition has no cancel handler, so it keeps the last reported position.
    /// </summary>
    public Vector2 MousePosition { get; private set; }

    /// <summary>
    /// Jump is the only action exposed as both a press and a release event; the other events fire
    /// only on performed.
    /// </summary>
    public UnityEvent JumpTriggered;
    public UnityEvent JumpReleased;
    public UnityEvent InventoryOpenTriggered;
    public UnityEvent InventoryCloseTriggered;
    public UnityEvent InteractTriggered;
    public UnityEvent MapTriggered;

    private void Awake () {
        base.Awake();
        // Lookups run in Awake, which Unity calls before OnEnable on the same component, so the
        // actions are set when OnEnable enables them. An unknown map or action name yields null
        // here, and RegisterInputActions then throws.
        moveAction = playerControls.FindActionMap(actionMapName).FindAction(move);
        jumpAction = playerControls.FindActionMap(actionMapName).FindAction(jump);
        pauseAction = playerControls.FindActionMap(actionMapName).FindAction(pause);
        dashAction = playerControls.FindActionMap(actionMapName).FindAction(dash);
        upDashAction = playerControls.FindActionMap(actionMapName).FindAction(upDash);
        inventoryOpenAction = playerControls.FindActionMap(actionMapName).FindAction(inventoryOpen);
        inventoryCloseAction = playerControls.FindActionMap(actionMapName).FindAction(inventoryClose);
        interactAction = playerControls.FindActionMap(actionMapName).FindAction(interact);
        mousePositionAction = playerControls.FindActionMap(actionMapName).FindAction(mousePosition);
        mapAction = playerControls.FindActionMap(actionMapName).FindAction(map);
        RegisterInputActions();
        StartCoroutine(SendLoadInformation());
        Debug.Log("Controls initialized");
    }

    /// <summary>
    /// Static, so it uses no instance state; it polls each frame until the intro controller has
    /// assigned its Instance, then adds this handler's 0.1 share to the loading bar.
    /// </summary>
    private static IEnumerator SendLoadInformation () {
        yield return new WaitUntil(() => IntroInitializeController.Instance != null);
        IntroInitializeController.Instance.AddLoadingPercent(0.1f);
    }

    private void RegisterInputActions () {
        moveAction.performed += context => { MoveInput = context.ReadValue<Vector2>(); };
        moveAction.canceled += context => { MoveInput = Vector2.zero; };
        jumpAction.performed += context => { JumpTriggered.Invoke(); };
        jumpAction.canceled += context => { JumpReleased.Invoke(); };
        pauseAction.performed += context => { PauseTriggered = true; };
        pauseAction.canceled += context => { PauseTriggered = false; };
        dashAction.performed += context => { DashTriggered = true; };
        dashAction.canceled += context => { DashTriggered = false; };
        upDashAction.performed += context => { UpDashTriggered = true; };
        upDashAction.canceled += context => { UpDashTriggered = false; };
        inventoryOpenAction.performed += context => { InventoryOpenTriggered.Invoke(); };
        inventoryCloseAction.performed += context => { InventoryCloseTriggered.Invoke(); };
        interactAction.performed += context => { InteractTriggered.Invoke(); };
        mousePositionAction.performed += context => { MousePosition = context.ReadValue<Vector2>(); };
        mapAction.performed += context => { MapTriggered.Invoke(); };
    }

    /// <summary>
    /// Enables the actions one by one rather than the whole map, so any other actions in that map
    /// keep their own state.
    /// </summary>
    private void OnEnable () {
        moveAction.Enable();
        jumpAction.Enable();
        pauseAction.Enable();
        dashAction.Enable();
        upDashAction.Enable();
        inventoryOpenAction.Enable();
        inventoryCloseAction.Enable();
        interactAction.Enable();
        mousePositionAction.Enable();
        mapAction.Enable();
    }

    private void OnDisable () {
        moveAction.Disable();
        jumpAction.Disable();
        pauseAction.Disable();
        dashAction.Disable();
        upDashAction.Disable();
        inventoryOpenAction.Disable();
        inventoryCloseAction.Disable();
        interactAction.Disable();
        mousePositionAction.Disable();
        mapAction.Disable();
    }
}
