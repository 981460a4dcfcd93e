/*
 * Persists a physics object's position as an "x|y" string under a per-object key. It saves while
 * the object moves and at start restores it 0.5 units higher with a random rotation.
 */
using UnityEngine;

public class HeavyController : MonoBehaviour
{
    [SerializeField] private int targetID;

    private SelectSaveManager SaveData;
    
    private Rigidbody2D rb;
    
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        SaveData = Singleton<SelectSaveManager>.Instance;

        var save = SaveData.GetString($"HeavyPos_{targetID}", "|");

        // The default "|" means nothing is saved yet, so the raised starting spot is stored.
        if (save == "|")
        {
            transform.position += new Vector3(0, 0.5f, 0);
            Vector2 pos = transform.position;
            SaveData.SetString($"HeavyPos_{targetID}", $"{Mathf.RoundToInt(pos.x * 100000) / 100000f}|{Mathf.RoundToInt(pos.y * 100000) / 100000f}");
        }
        else
            transform.position = new Vector3(float.Parse(save.Split('|')[0]), float.Parse(save.Split('|')[1]) + 0.5f, 0);

        transform.rotation = Quaternion.Euler(0,0, Random.Range(0f, 360f));
    }

    private void Update()
    {
        if (Mathf.Abs(rb.linearVelocityX) + Mathf.Abs(rb.linearVelocityY) > Mathf.Epsilon && SaveData != null)
        {
            Vector2 objectPosition = transform.position;
            // Coordinates are rounded to five decimals, so x 1.234567 is stored as 1.23457.
            SaveData.SetString($"HeavyPos_{targetID}", $"{(Mathf.RoundToInt(objectPosition.x * 100000) / 100000f)}|{(Mathf.RoundToInt(objectPosition.y * 100000) / 100000f)}");
        }
    }
}
