using UnityEngine;

/// <summary>
/// Moves the object a fraction of the way toward the camera, so it looks farther away.
/// </summary>
public class ParalaxController : MonoBehaviour
{
    [SerializeField] [Range(0f, 1f)] private float paralaxStrength = 0.05f;
    private Transform cameraTransform;
    private Vector3 startPos;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        cameraTransform = Camera.main.gameObject.transform;
        startPos = transform.position;
        // Shrinks the object by the same fraction; a strength of 0.05 scales it to 95%.
        transform.localScale *= (1 - paralaxStrength);
    }

    // Update is called once per frame
    void Update()
    {
        // This is a linear blend; at 0 the object stays fixed, and at 1 it follows the camera
        // exactly.
        transform.position = startPos * (1 - paralaxStrength) + cameraTransform.position * paralaxStrength;

    }
}
