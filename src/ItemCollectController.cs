using UnityEngine;
using UnityEngine.Events;
/// <summary>
/// Pickup that spawns particles, reports its ID to listeners and destroys itself when the Player
/// touches it.
/// </summary>
public class ItemCollectController : MonoBehaviour {
    [SerializeField] private ItemType itemType;
    [SerializeField] private GameObject  ParticleCollectPrefab;
    [SerializeField] private int ID;
    [HideInInspector] public UnityEvent<int> onCollected;
    private void Start () {
        var saveData = Singleton<SelectSaveManager>.Instance;
        var key = $"Collected{itemType}s";
        // A picked-up ID is marked '1' in its type's save string, padded with '0' like
        // DoorController's "OpenedDoors".
        if (saveData.GetString(key, "").PadRight(ID + 1, '0')[ID] == '1') {
            Destroy(gameObject);
            return;
        }
        onCollected.AddListener(id => {
            InventoryController.Instance.CollectItem((int) itemType);
            var collected = saveData.GetString(key, "").PadRight(id + 1, '0');
            saveData.SetString(key, collected.Substring(0, id) + "1" + collected.Substring(id + 1));
        });
    }

    private void OnTriggerEnter2D (Collider2D other) {
        if (other.gameObject.CompareTag("Player")) {
            Collect();
        }

    }
    private void Collect () {
        Instantiate(ParticleCollectPrefab, transform.position, Quaternion.identity);
        // Listeners are added from code, since the field is hidden in the Inspector; Start adds
        // the one that counts the item and saves its ID.
        onCollected.Invoke(ID);
        Destroy(gameObject);
    }
}
