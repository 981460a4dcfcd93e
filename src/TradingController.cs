/*
 * Runs one fixed trade with a trader. ShowDeal shows the deal button and enables it only if the
 * inventory holds enough of the item given. Clicking the button spends those items and then either
 * grants the reward item or, for type 3, sets the HaveDocs flag in the save data. The inventory
 * and save references are filled by coroutines that wait for their singletons, so CheckDeal and
 * MakeDeal rely on those having finished. Leaving the trigger hides the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TradingController : MonoBehaviour {
    [Header("What you give to the trader")]
    [SerializeField][Tooltip("0 - coin; 1 - key; 2 - potion")][Range(0, 2)] public int sellItemType;
    [SerializeField] public int sellItemCount;
    [Header("What trader gives to the you")]
    [SerializeField][Tooltip("0 - coin; 1 - key; 2 - potion; 3 - documents(special)")][Range(0, 3)] public int buyItemType;
    [SerializeField] public int buyItemCount;
    [SerializeField] private GameObject DealButton;
    private InventoryController inventory;
    private SelectSaveManager SaveData;

    private void Start() {
        DealButton.GetComponent<Button>().onClick.AddListener(MakeDeal);
        // The button stays hidden until ShowDeal is called.
        DealButton.SetActive(false);
        StartCoroutine(InitInventory());
        StartCoroutine(InitSaveData());
    }

    private IEnumerator InitInventory() {
        yield return new WaitUntil(() => InventoryController.Instance != null);
        inventory = InventoryController.Instance;
    }

    private IEnumerator InitSaveData() {
        yield return new WaitUntil(() => SelectSaveManager.Instance != null);
        SaveData = SelectSaveManager.Instance;
    }

    public void ShowDeal() {
        DealButton.SetActive(true);
        CheckDeal();
    }

    private void CheckDeal() {
        // A type outside 0 to 2 leaves the button's interactable state unchanged.
        switch (sellItemType) {
            case 0:
                // With sellItemCount 5, holding 3 coins disables the button and holding exactly 5
                // enables it.
                if (inventory.coins < sellItemCount) DealButton.GetComponent<Button>().interactable = false;
                else DealButton.GetComponent<Button>().interactable = true;
                break;
            case 1:
                if (inventory.keys < sellItemCount) DealButton.GetComponent<Button>().interactable = false;
                else DealButton.GetComponent<Button>().interactable = true;
                break;
            case 2:
                if (inventory.potions < sellItemCount) DealButton.GetComponent<Button>().interactable = false;
                else DealButton.GetComponent<Button>().interactable = true;
                break;
        }
    }

    private void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject.CompareTag("Player")) {
            DealButton.SetActive(false);
        }
    }

    private void MakeDeal() {
        if (inventory.TrySpendItem(sellItemType, sellItemCount)) {
            if (buyItemType == 3) SaveData.SetInt("HaveDocs", 1);
            else inventory.CollectItem(buyItemType, buyItemCount);

            // Rechecks after paying, so the button disables once the remaining items no longer
            // cover another trade.
            CheckDeal();
        }
    }
}
