/*
 * Runs an NPC conversation while the player stands in this trigger. Lines are typed letter by
 * letter into speech bubbles above the player or the NPC, and each waits for a key press. Progress
 * is the index of the current dialogue cluster, loaded from and saved to the save manager under a
 * per-NPC key. Each finished cluster advances it until the last one, which then repeats. Leaving
 * the trigger stops the coroutine and removes any bubble shown.
 */
using System.Collections;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class DialogueController : MonoBehaviour
{
    [SerializeField] private int targetID;
    
    [SerializeField] private Transform dialoguePlaceholder;
    private Transform playerPlaceholder;
    
    [SerializeField] private GameObject DialoguePrefab;

    private Coroutine targetDialogueCoroutine;

    [SerializeField] private GameObject cinemachineCamera;
    
    private int currentDialogueState = 0;
    
    private bool playerIn;

    private PlayerController player;

    /// <summary>
    /// Records how many children the NPC placeholder has before any bubble is spawned, so the
    /// spawned bubble is found at this index on exit.
    /// </summary>
    private int startChildCount;

    [SerializeField]
    private DialogueCluster []allDialoguesCurrent;

    private SelectSaveManager SaveData;
    
    void Start()
    {
        startChildCount = dialoguePlaceholder.childCount;

        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();

        StartCoroutine(DelayedStart());
    }

    private IEnumerator DelayedStart()
    {
        // The save manager may appear after this Start, so loading the saved state waits for it.
        yield return new WaitUntil(() => Singleton<SelectSaveManager>.Instance != null);

        SaveData = Singleton<SelectSaveManager>.Instance;
        
        currentDialogueState = SaveData.GetInt($"Dialogue_{targetID}");
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerIn = true;
            
            if (playerPlaceholder == null)
            {
                // The player's bubble parent is looked up once and cached for later entries.
                playerPlaceholder = other.gameObject.transform.Find("NoRotation").Find("DialogueCanvas");
            }
            targetDialogueCoroutine = StartCoroutine(StartDialogue());
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            playerIn = false;

            if (targetDialogueCoroutine != null)
            {
                // Removes the bubble on each side that the stopped coroutine would otherwise have
                // destroyed after its fade.
                if (dialoguePlaceholder.transform.childCount > startChildCount)
                    Destroy(dialoguePlaceholder.transform.GetChild(startChildCount).gameObject);

                if (playerPlaceholder.transform.childCount > 0)
                    Destroy(playerPlaceholder.transform.GetChild(0).gameObject);
                
                cinemachineCamera.SetActive(false);
                StopCoroutine(targetDialogueCoroutine);
                print(targetDialogueCoroutine);
            }
        }
    }


    private IEnumerator StartDialogue()
    {
        // The last cluster neither freezes the player nor switches cameras, so repeated chats with
        // a finished NPC don't interrupt movement.
        if (currentDialogueState != allDialoguesCurrent.Length - 1)
        {
            player.canMove = false;
            cinemachineCamera.SetActive(true);
        }
        
        yield return new WaitForSeconds(15f / 60);
        
        // Language 0 reads the current cluster's first line array, and any other value reads the
        // second.
        foreach (var line in (Singleton<LanguageController>.Instance.Language == 0) ? allDialoguesCurrent[currentDialogueState].dialoguesLang0 : allDialoguesCurrent[currentDialogueState].dialoguesLang1)
        {
            string targetLine = line;

            // A "***" line picks the no-documents or has-documents text split by '|', typed like
            // any other line, toggling the capsule collider by whether documents are held.
            if (targetLine.Contains("***"))
            {
                if (SaveData.GetInt("HaveDocs", 0) == 0)
                {
                    GetComponent<CapsuleCollider2D>().enabled = true;
                    // Cuts the "***" prefix and keeps one side; for a made-up "***1Go
                    // away|1Welcome", having no documents gives "1Go away".
                    targetLine = targetLine.Substring(3).Split("|")[0];
                }
                else
                {
                    GetComponent<CapsuleCollider2D>().enabled = false;
                    targetLine = targetLine.Substring(3).Split("|")[1];
                }
            }
            
            // A "$$$" line opens the trader's deal and ends the coroutine without advancing the
            // saved state.
            if (targetLine == "$$$")
            {
                GetComponent<TradingController>().ShowDeal();
                yield break;
            }
            
            
            TextMeshProUGUI dialogueText;
            
            // The first character picks the speaker, '0' for the player's bubble and anything else
            // for the NPC's, and it isn't typed.
            if (targetLine[0] == '0')
            {
                var spawnedDialogueGameObject = Instantiate(DialoguePrefab, playerPlaceholder);
                dialogueText = spawnedDialogueGameObject.GetComponent<TextMeshProUGUI>();
            }
            else
            {
                var spawnedDialogueGameObject = Instantiate(DialoguePrefab, dialoguePlaceholder);
                dialogueText = spawnedDialogueGameObject.GetComponent<TextMeshProUGUI>();
            }
            
            for (var i = 0; i < targetLine.Substring(1).Length; i++)
            {
                char currentChar = targetLine.Substring(1)[i];
                if (currentChar == '<')
                {
                    // Rich text tags are added whole so markup never shows half-typed: a closing
                    // tag takes 8 characters, as in "</color>", and an opening color tag takes 15,
                    // as in "<color=#RRGGBB>".
                    if (targetLine.Substring(1)[i + 1] == '/')
                    {
                        dialogueText.text += targetLine.Substring(1).Substring(i, 8);
                        i += 7;
                        continue;
                    }

                    if (targetLine.Substring(1).Substring(i + 1, 5) == "color")
                    {
                        dialogueText.text += targetLine.Substring(1).Substring(i, 15);
                        i += 14;
                        continue;
                    }
                }
                
                dialogueText.text += currentChar.ToString();
                
                // Pauses after each character set the typing rhythm: 0.07 s after a space, 0.2 s
                // after a period and 0.04 s otherwise.
                switch (currentChar)
                {
                    case ' ':
                        yield return new WaitForSeconds(0.07f);
                        break;
                    case '.':
                        yield return new WaitForSeconds(12f / 60);
                        break;
                    default:
                        yield return new WaitForSeconds(0.04f);
                        break;
                }
            }

            yield return new WaitForSeconds(0.5f);
            
            yield return new WaitUntil(() => Keyboard.current.anyKey.wasPressedThisFrame);

            // Alpha drops by 5 per second, so a fully opaque line fades in about 0.2 s, and the
            // color is reset to white while it fades.
            while (dialogueText.color.a > 0)
            {
                dialogueText.color = new Color(1, 1, 1, Mathf.Max(0,dialogueText.color.a - Time.deltaTime * 5));
                yield return new WaitForSeconds(Time.deltaTime);
            }
            
            Destroy(dialogueText.gameObject);

            yield return new WaitForSeconds(0.15f);
            
            if (!playerIn) yield break;
        }
        
        if (currentDialogueState != allDialoguesCurrent.Length - 1)
        {
            player.canMove = true;
        }
        
        // The saved state advances before the 2-second pause, and NextDialogue restarts the
        // coroutine only if the player is still inside.
        EndDialogue();
        
        yield return new WaitForSeconds(2f);
        
        NextDialogue();
    }

    private void EndDialogue()
    {
        if (!playerIn) return;
        
        cinemachineCamera.SetActive(false);
        
        if (currentDialogueState != allDialoguesCurrent.Length - 1)
        {
            currentDialogueState++;

            SaveData.SetInt($"Dialogue_{targetID}", currentDialogueState);
        }
    }

    private void NextDialogue()
    {
        if (!playerIn) return;
        
        targetDialogueCoroutine = StartCoroutine(StartDialogue());
    }
    
    /// <summary>
    /// Holds one conversation step as the same lines in two languages, chosen by the language
    /// setting.
    /// </summary>
    [System.Serializable] public struct DialogueCluster
    {
        [Header("Каждая фраза должна начинаться либо с 0 - фраза игрока, либо с 1 - фраза другого челика\n'$$$' - значит показать торги у торговца\n***значит проверка на документы, строка должна содержать символ |, где левая часть - диалог при отсутствии, правая - при наличии документов"), TextArea, SerializeField]
        public string[] dialoguesLang0;
        [TextArea, SerializeField]
        public string[] dialoguesLang1;
    }
}
