/*
 * Makes a statue act as a checkpoint and a pickup for one Will. When the player touches it, a
 * spawn point three units below the statue is saved, and if the Will is new it is collected and a
 * short sequence plays. Start works out the spawn point and, once the inventory singleton exists,
 * sets the light to full or off depending on whether the Will is already collected. The sequence
 * switches on a camera object, freezes player movement and brightens the light. It then shows a
 * hint in the current language until a key is pressed, and restores the camera and movement.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;

public class WillStatueController : MonoBehaviour {
    private InventoryController inventoryController;
    [SerializeField] private Will attachedWill;
    [SerializeField] private GameObject cinemachineCamera;
    [SerializeField] private Light2D willLight;
    [SerializeField] private GameObject collectWillParticles;
    [SerializeField] private GameObject SpawnChangedParticles;
    [SerializeField] private GameObject[] CollectedHintLangs;
    private Vector2 spawnPos;

    private void Start() {
        spawnPos = transform.position - new Vector3(0, 3);
        // For Will.None the inventory is never fetched, so CollectNewWill later returns early and
        // the statue only sets the spawn point.
        if (attachedWill == Will.None) return;

        foreach (var hintLang in CollectedHintLangs) {
            hintLang.SetActive(false);
        }
        
        StartCoroutine(InitInventory());
    }

    private IEnumerator InitInventory() {
        yield return new WaitUntil(() => InventoryController.Instance != null);
        inventoryController = InventoryController.Instance;

        if (inventoryController.collectedWills.Contains(attachedWill)) {
            willLight.intensity = 10f;
        }
        else {
            willLight.intensity = 0f;
        }
    }
    
    private void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.CompareTag("Player")) {
            // Saved as "x|y" text, so a statue at (12, 5) stores "12|2".
            Singleton<SelectSaveManager>.Instance.SetString("Spawn", spawnPos.x.ToString() + "|" + spawnPos.y.ToString());
            Instantiate(SpawnChangedParticles, transform.position + new Vector3(0, -10, 0), Quaternion.Euler(-90, 0, 0));
            CollectNewWill();
        }
    }

    private void CollectNewWill() {
        if (inventoryController == null) return;
        if (inventoryController.collectedWills.Contains(attachedWill)) return;
        if (attachedWill == Will.None) return;
        inventoryController.CollectWill((int)attachedWill);

        cinemachineCamera.SetActive(true);
        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().canMove = false;
        Instantiate(collectWillParticles, transform.position + new Vector3(-0.135f, -3.945f), Quaternion.identity);
        StartCoroutine(LightUp());
        StartCoroutine(ShowHint());
    }

    private IEnumerator LightUp() {
        yield return new WaitForSeconds(0.5f);
        while (willLight.intensity < 10f) {
            // Brightens by about 15 per second, capped at 10, so from 0 the light takes roughly
            // two thirds of a second after the half-second delay.
            willLight.intensity = Mathf.Min(10f, willLight.intensity + Time.deltaTime * 15f);
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

    private IEnumerator ShowHint() {
        yield return new WaitForSeconds(1.5f);
        CollectedHintLangs[Singleton<LanguageController>.Instance.Language].SetActive(true);

        yield return new WaitForSeconds(0.75f);
        yield return new WaitUntil(() => Keyboard.current.anyKey.wasPressedThisFrame);
        CollectedHintLangs[Singleton<LanguageController>.Instance.Language].SetActive(false);
        cinemachineCamera.SetActive(false);

        GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>().canMove = true;
    }
}
