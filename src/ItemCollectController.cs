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
    }

    private void OnTriggerEnter2D (Collider2D other) {
        if (other.gameObject.CompareTag("Player")) {
            Collect();
        }

    }
    private void Collect () {
        Instantiate(ParticleCollectPrefab, transform.position, Quaternion.identity);
        // Listeners are added from code, since the field is hidden in the Inspector; with none,
        // collecting only plays the effect.
        onCollected.Invoke(ID);
        Destroy(gameObject);
    }
}
