/*
 * Pairs a camera boundary with its tilemap object and a music number.
 */
using UnityEngine;

public class ConfinerID : MonoBehaviour
{
    public int musicID;
    public GameObject AttachedTilemap;
}
