/*
 * Moves the end-screen character, which can only be driven rightward, and ends the game when it
 * touches an object tagged HolyFlower. Update drives the animations and run particles from the raw
 * input, FixedUpdate sets the body's velocity, and collisions spawn landing dust and sounds.
 */
using System.Collections;
using UnityEngine;

public class EndScreenPlayerController : MonoBehaviour
{
    #region variables

    [SerializeField] private float accelerationSpeed = 150f;
    [SerializeField] private float maxMovementSpeed = 15f;
    [SerializeField] private float maxYVelocity = 25f;
    [SerializeField] private float inertia = 100f;

    [SerializeField] private GameObject RunParticles;
    [SerializeField] private GameObject LandingParticles;
    
    [SerializeField] private GameObject FadeOut;

    private float runParticleTimer;

    private InputHandler inputHandler;
    
    private Rigidbody2D rb;
    private Animator anim;
    
    #endregion

    private void Start()
    {
        inputHandler = Singleton<InputHandler>.Instance;
        rb = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }

    private void Update() => HandleAnimations();

    private void FixedUpdate() => HandleMovement();
    
    private void HandleAnimations()
    {
        if (inputHandler.MoveInput.x == 0)
        {
            anim.SetInteger("State", 0);
            runParticleTimer = 0;
            return;
        }
        
        anim.SetInteger("State", 1);
        
        runParticleTimer += Time.deltaTime;
        // Run dust spawns every quarter second while input is held, tilted to face the input's
        // direction.
        if (runParticleTimer > 0.25f)
        {
            Instantiate(RunParticles, transform.position - new Vector3(0, 1f, 0), Quaternion.Euler(inputHandler.MoveInput.x < 0 ? -5 : 185, 90, 0));
            runParticleTimer = 0;
        }
    }
    
    private void HandleMovement()
    {
        var moveInput = inputHandler.MoveInput;
        
        // Negative input is dropped, so pressing left plays the run animation but adds no leftward
        // speed.
        moveInput = new Vector2(Mathf.Max(0, moveInput.x), moveInput.y);

        // Without input, horizontal speed shrinks by inertia each physics step, which at the
        // default 100 stops the body at once. With input it grows by accelerationSpeed times the
        // step, which is 3 per step at 150 with a 0.02 s step.
        Vector2 targetVelocity = moveInput.x == 0 ? 
            new Vector2(Mathf.Max(Mathf.Abs(rb.linearVelocityX) - inertia, 0) * Mathf.Sign(rb.linearVelocityX), rb.linearVelocityY) : 
            new Vector2(moveInput.x * accelerationSpeed * Time.fixedDeltaTime, 0) + rb.linearVelocity;

            targetVelocity = new Vector2(Mathf.Clamp(targetVelocity.x, -maxMovementSpeed, maxMovementSpeed),
                Mathf.Clamp(targetVelocity.y, -maxYVelocity, maxYVelocity));
            
        rb.linearVelocity = targetVelocity;
    }
    
    [System.Obsolete]
    private void OnCollisionEnter2D(Collision2D other)
    {
        Instantiate(LandingParticles, transform.position - new Vector3(0, 1.1f, 0), Quaternion.Euler(-10, 90, 0))
            .GetComponent<ParticleSystem>().startColor *= new Color(1, 1, 1, Mathf.Clamp((25 - transform.position.y - 1.5f) / 10f, 0, 1));
        
        Instantiate(LandingParticles, transform.position - new Vector3(0 ,1.1f, 0), Quaternion.Euler(190, 90, 0))
            .GetComponent<ParticleSystem>().startColor *= new Color(1, 1, 1, Mathf.Clamp((25 - transform.position.y - 1.5f) / 10f, 0, 1));
        
        // The integer Random.Range excludes its upper bound, so one of sounds 13 to 20 plays.
        Singleton<SoundsController>.Instance.SpawnNewSound(Random.Range(13, 21), true, rndPitchMin: 0.95f, rndPitchMax: 1.05f);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("HolyFlower"))
        {
            FadeOut.SetActive(true);
            // Completion is saved at once, and the scene switches to the menu a quarter second
            // later while the fade plays.
            Singleton<SelectSaveManager>.Instance.SetInt("GameCompleted", 1);
            StartCoroutine(EndGameCor());
        }
    }

    IEnumerator EndGameCor()
    {
        yield return new WaitForSeconds(15f / 60);
        Singleton<SceneController>.Instance.ActiveScene = "Menu";
    }
}
