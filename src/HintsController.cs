/*
 * Shows tutorial hints one at a time from a queue and records each hint's state as a digit of a
 * "Hints" save string: '0' never shown, '1' shown, '2' closed. Instance is set only after the save
 * manager exists, so earlier callers find it null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintsController : MonoBehaviour
{
    [SerializeField] private GameObject[] Hints;
    public static HintsController Instance;

    private SelectSaveManager SaveData;
    
    void Start()
    {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart()
    {
        yield return new WaitUntil(() => Singleton<SelectSaveManager>.Instance != null);
        SaveData = Singleton<SelectSaveManager>.Instance;
        Instance = this;
    }

    private Queue<GameObject> HintsQueue = new Queue<GameObject>();
    
    public void ShowHint(int ID)
    {
        print("hint shown " + ID);
        // Only states '0' and '1' queue the hint, and a new hint becomes visible only once it is
        // at the head of the queue.
        if (SaveData.GetString("Hints", "00000000000")[ID] == '0' ||
            SaveData.GetString("Hints", "00000000000")[ID] == '1')
        {
            HintsQueue.Enqueue(Hints[ID]);
            HintsQueue.Peek().SetActive(true);
            var str = SaveData.GetString("Hints", "00000000000");
            str = str.Substring(0, ID) + "1" + str.Substring(ID+1, str.Length - ID - 1);
            SaveData.SetString("Hints", str);
            HintsQueue.Peek().GetComponent<Animator>().SetBool("Active", true);
        }
    }

    public void CloseHint(int ID)
    {
        // Closing acts only on a hint in state '1' and dequeues the oldest hint, while ID picks
        // which digit becomes '2'; the next queued hint then shows.
        if (SaveData.GetString("Hints", "00000000000")[ID] == '1')
        {
            if (HintsQueue.Count > 0)
            {
                var closedHint = HintsQueue.Dequeue();
                closedHint.GetComponent<Animator>().SetBool("Active", false);
                var str = SaveData.GetString("Hints", "00000000000");
                str = str.Substring(0, ID) + "2" + str.Substring(ID+1, str.Length - ID - 1);
                SaveData.SetString("Hints", str);
                StartCoroutine(WaitMinorCor());

                IEnumerator WaitMinorCor()
                {
                    // Deactivation waits a quarter second, giving the closing animation time to
                    // play.
                    yield return new WaitForSeconds(15f / 60);
                    closedHint.SetActive(false);
                }
            }

            if (HintsQueue.TryPeek(out GameObject result))
            {
                result.SetActive(true);
                result.GetComponent<Animator>().SetBool("Active", true);
            }
        }
    }
}
