/*
 * Keeps each door's open state as one character of a shared "OpenedDoors" string, with '1' at
 * index doorID meaning open. An opened door plays its open animation and removes its collider and
 * this component, both at load and when opened.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{
    [SerializeField] private int doorID;

    private SelectSaveManager SaveData;

    private Animator anim;

    void Start()
    {
        SaveData = Singleton<SelectSaveManager>.Instance;
        anim = GetComponent<Animator>();
        
        var strArr = SaveData.GetString("OpenedDoors", "");
        
        if (strArr.Length > doorID && strArr[doorID] == '1')
        {
            anim.SetBool("Opened", true);
            Destroy(GetComponent<BoxCollider2D>());
            Destroy(this);
        }
    }

    public void OpenDoor()
    {
        var OpenedDoorsString = SaveData.GetString("OpenedDoors", "");
        
        // Pads with '0' up to doorID, so an empty string with doorID 2 becomes "000" and then
        // "001".
        while (doorID >= OpenedDoorsString.Length)
            OpenedDoorsString += "0";

        OpenedDoorsString = OpenedDoorsString.Substring(0, doorID) + "1" + OpenedDoorsString.Substring(doorID+1, OpenedDoorsString.Length - doorID - 1);
        
        anim.SetBool("Opened", true);
        
        SaveData.SetString("OpenedDoors", OpenedDoorsString);
        
        Destroy(GetComponent<BoxCollider2D>());
        Destroy(this);
    }
}
