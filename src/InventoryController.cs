/*
 * Keeps the player's collected wills and coin, key and potion counts, mirrors them on the HUD, and
 * writes them to the save manager. Start subscribes to InputHandler's inventory events and waits
 * for the save manager, which loads both save strings and then publishes Instance. OpenInventory
 * and CloseInventory swap those subscriptions as a pair and slow or restore time. CollectWill
 * records a new will, saves it and starts WillCollect, which waits for a key press and shows hints
 * before the inventory can open again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class InventoryController : MonoBehaviour {

    public static InventoryController Instance { get; private set; }
    [SerializeField] private GameObject[] willSlots;
    [SerializeField] private GameObject inventoryPanel;

    public List<Will> collectedWills = new List<Will>();

    [SerializeField] GameObject mainPanel;
    private PlayerController player;
    private bool opened;
    /// <summary>
    /// Set while a will pickup is being presented; OpenInventory does nothing until WillCollect
    /// clears it.
    /// </summary>
    private bool isCollectingNow;

    private SelectSaveManager SaveData;

    public int coins { get; private set; }
    [SerializeField] private GameObject coinsImage;
    public int keys { get; private set; }
    [SerializeField] private GameObject keysImage;
    public int potions { get; private set; }
    [SerializeField] private GameObject potionsImage;

    [SerializeField] private GameObject coinsZeroImage;
    [SerializeField] private GameObject keysZeroImage;
    [SerializeField] private GameObject potionsZeroImage;

    [SerializeField] TextMeshProUGUI coinsText, keysText, potionsText;


    private InputHandler inputHandler;
    [SerializeField] private PauseController pauseController;
    private SoundsController soundsController;

    private HintsController hintsController;
    void Start () {
        soundsController = Singleton<SoundsController>.Instance;
        StartCoroutine(WaitHintsContoller());
        isCollectingNow = false;
        inventoryPanel.SetActive(false);
        mainPanel.SetActive(true);
        Debug.Log("a");
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        inputHandler = Singleton<InputHandler>.Instance;
        inputHandler.InventoryOpenTriggered.AddListener(OpenInventory);
        // While closed, the inventory-close action pauses the game; OpenInventory replaces this
        // listener with CloseInventory.
        inputHandler.InventoryCloseTriggered.AddListener(pauseController.Pause);

        StartCoroutine(WaitUntilSaveManagerInitialized());
    }
    private IEnumerator<object> WaitHintsContoller () {
        yield return new WaitUntil(() => HintsController.Instance != null);
        hintsController = HintsController.Instance;
    }
    private IEnumerator<object> WaitUntilSaveManagerInitialized () {
        yield return new WaitUntil(() => Singleton<SelectSaveManager>.Instance != null);
        SaveData = Singleton<SelectSaveManager>.Instance;
        // The string holds one character per will, will 5 first: index i stands for will 5 - i and
        // slot 4 - i. Example: "00101" marks wills 3 and 1, activating slots 2 and 0. It must have
        // at least five characters.
        string wills = SaveData.GetString("CollectedWills", "00000");
        for (int i = 0; i < 5; i++) {
            if (wills[i] == '1') {
                collectedWills.Add((Will) (5 - i));
                willSlots[4 - i].SetActive(true);
            }
            else {
                willSlots[4 - i].SetActive(false);
            }
        }
        foreach (var will in collectedWills) {
            Debug.Log(will);
        }
        // Instance is published only after the save manager exists and the wills are loaded, so
        // other code that checks it sees null until then.
        Instance = this;
        // Counts are stored as coins|keys|potions; int.Parse throws on a part that isn't a whole
        // number.
        string[] saveData = SaveData.GetString("Inventory", "0|0|0").Split("|");
        coins = int.Parse(saveData[0]);
        keys = int.Parse(saveData[1]);
        potions = int.Parse(saveData[2]);

        coinsText.text = coins.ToString();
        keysText.text = keys.ToString();
        potionsText.text = potions.ToString();

        // Each count shows its number and icon when above zero, and a separate zero icon
        // otherwise.
        coinsText.gameObject.SetActive(coins > 0);
        keysText.gameObject.SetActive(keys > 0);
        potionsText.gameObject.SetActive(potions > 0);

        coinsImage.SetActive(coins > 0);
        keysImage.SetActive(keys > 0);
        potionsImage.SetActive(potions > 0);

        coinsZeroImage.SetActive(coins == 0);
        keysZeroImage.SetActive(keys == 0);
        potionsZeroImage.SetActive(potions == 0);
    }
    public void OnDie () {
        // Only the saved coins are halved, with integer division (7 becomes 3); keys, potions and
        // the in-memory counts stay as they are.
        SaveData.SetString("Inventory", $"{coins / 2}|{keys}|{potions}");

    }
    public void CollectWill (int will) {
        // A will already in the list is ignored, so a repeated pickup plays no sound and saves
        // nothing.
        if (!collectedWills.Contains((Will) will)) {
            soundsController.SpawnNewSound(22, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
            isCollectingNow = true;
            AchievementCollect.Instance.CompleteAchievementAsync(will - 1);
            // StartCoroutine runs WillCollect only up to its first wait, so the Add below is done
            // before WillCollect checks the list count.
            StartCoroutine(WillCollect(will));
            // Closing also restores Time.timeScale to 1 if the inventory was open, so
            // WillCollect's 2.25 s delay runs at normal speed.
            CloseInventory();
            collectedWills.Add((Will) will);
            if (collectedWills.Count == 5) {
                AchievementCollect.Instance.CompleteAchievementAsync(5);
            }
            willSlots[will - 1].SetActive(true);
            
            string wills = SaveData.GetString("CollectedWills", "00000");
            Debug.Log(wills);
            // Sets the character at index 5 - will, matching the load order. Example: will 2 keeps
            // "000", writes "1" at index 3 and keeps the rest, turning "00000" into "00010".
            wills = wills.Substring(0, 5 - will) + "1" + wills.Substring(6 - will, wills.Length - (6 - will));
            SaveData.SetString("CollectedWills", wills);
            Debug.Log(wills);
        }
    }
    /// <summary>
    /// Type 0 is coins, 1 keys, 2 potions; any other type changes nothing but still writes the save
    /// string.
    /// </summary>
    public void CollectItem (int type, int count = 1) {
        switch (type) {
        case 0:
            coins = coins + count;
            soundsController.SpawnNewSound(sound: 10, randomLightPitch: 1.1f, randomHighPitch: 1.15f);
            // Reaching 100 or more completes it, so a multi-coin gain past 100 counts too.
            if (coins >= 100) {
                AchievementCollect.Instance.CompleteAchievementAsync(7);
            }
            
            coinsText.gameObject.SetActive(true);
            coinsText.text = coins.ToString();
            coinsImage.SetActive(true);
            coinsZeroImage.SetActive(false);
            break;
        case 1:
            keys = keys + count;
            soundsController.SpawnNewSound(sound: 10, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
            keysText.text = keys.ToString();
            keysText.gameObject.SetActive(true);
            keysImage.SetActive(true);
            keysZeroImage.SetActive(false);
            break;
        case 2:
            potions = potions + count;
            soundsController.SpawnNewSound(sound: 10, randomLightPitch: 0.9f, randomHighPitch: 0.95f);
            potionsText.gameObject.SetActive(true);
            potionsText.text = potions.ToString();
            potionsImage.SetActive(true);
            potionsZeroImage.SetActive(false);
            break;
        }
        SaveData.SetString("Inventory", $"{coins}|{keys}|{potions}");

    }

    /// <summary>
    /// Spends only when the count covers the request; otherwise it returns false and changes
    /// nothing. When a count reaches zero, its number and icon hide and the zero icon shows, the
    /// reverse of CollectItem.
    /// </summary>
    public bool TrySpendItem (int type, int count = 1) {
        switch (type) {
        case 0:
            if (coins >= count) {
                coins -= count;
                coinsText.text = coins.ToString();
                if (coins == 0) {
                    coinsImage.SetActive(false);
                    coinsText.gameObject.SetActive(false);
                    coinsZeroImage.SetActive(true);
                }
                SaveData.SetString("Inventory", $"{coins}|{keys}|{potions}");
                    return true;
            }
            return false;
        case 1:
            if (keys >= count) {
                keys -= count;
                keysText.text = keys.ToString();
                if (keys == 0) {
                    keysImage.SetActive(false);
                    keysText.gameObject.SetActive(false);
                    keysZeroImage.SetActive(true);
                }
                SaveData.SetString("Inventory", $"{coins}|{keys}|{potions}");
                return true;
            }
            return false;
        case 2:
            if (potions >= count) {
                potions -= count;
                potionsText.text = potions.ToString();
                if (potions == 0) {
                    potionsImage.SetActive(false);
                    potionsText.gameObject.SetActive(false);
                    potionsZeroImage.SetActive(true);
                }
                SaveData.SetString("Inventory", $"{coins}|{keys}|{potions}");
                return true;
            }
            return false;
        default:
            SaveData.SetString("Inventory", $"{coins}|{keys}|{potions}");
            return false;
        }
    }

    private IEnumerator<object> WillCollect (int will) {
        // Waits 2.25 scaled seconds, then until a keyboard key goes down in some frame.
        yield return new WaitForSeconds(2.25f);
        yield return new WaitUntil(() => Keyboard.current.anyKey.wasPressedThisFrame);
        // A count of one means this is the first will: hint 1 stays up until the inventory is next
        // opened.
        if (collectedWills.Count == 1) {
            hintsController.ShowHint(1);
            StartCoroutine(WaitInventoryOpened());
        }
        // Wills 1 and 3 show no follow-up hint; will 2 shows hint 3, will 4 hint 5, will 5 hint 6.
        if (will != 3 && will != 1) hintsController.ShowHint(will + 1);
        player.HintCloser((Will) will);
        // Clearing the flag lets OpenInventory work again.
        isCollectingNow = false;
    }
    private IEnumerator<object> WaitInventoryOpened () {
        yield return new WaitUntil(() => opened);
        hintsController.CloseHint(1);
    }
    private void OpenInventory () {
        // The opened flag keeps a second call from adding duplicate listeners; CloseInventory
        // undoes exactly these four listener changes, so the two must stay in step.
        if (!opened && !isCollectingNow) {
            opened = true;
            soundsController.SpawnNewSound(9, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
            inputHandler.InventoryOpenTriggered.AddListener(CloseInventory);
            inputHandler.InventoryOpenTriggered.RemoveListener(OpenInventory);
            inputHandler.InventoryCloseTriggered.AddListener(CloseInventory);
            inputHandler.InventoryCloseTriggered.RemoveListener(pauseController.Pause);
            // Slows the game to 1/40 speed rather than stopping it.
            Time.timeScale = 0.025f;
            inventoryPanel.SetActive(true);
        }
    }

    public void CloseInventory () {
        if (opened) {
            opened = false;
            soundsController.SpawnNewSound(9, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
            inputHandler.InventoryOpenTriggered.RemoveListener(CloseInventory);
            inputHandler.InventoryOpenTriggered.AddListener(OpenInventory);
            inputHandler.InventoryCloseTriggered.RemoveListener(CloseInventory);
            inputHandler.InventoryCloseTriggered.AddListener(pauseController.Pause);
            Time.timeScale = 1.0f;
            inventoryPanel.SetActive(false);
        }
    }
    public void SelectWill (int will) {
        // The sound plays only when the player accepts the switch.
        if (player.SwitchTargetWill((Will) will)) {
            soundsController.SpawnNewSound(23, randomLightPitch: 0.95f, randomHighPitch: 1.05f);
            Debug.Log("Switched");
        }
    }
}
