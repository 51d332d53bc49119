/*
 * Tracks run totals in static fields read by the end screen: the highest player health seen, the
 * kill count, and whole seconds alive until the player's HealthScript raises Death. EndRun loads
 * the End scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerRunData : MonoBehaviour
{
    public static PlayerRunData instance;
    public static int highestHP;
    public static int enemiesKilled;
    public static int secondsAlive;
    private bool countSeconds = true;
    private PlayerMove ply;
    private HealthScript playerHealth;
    private float secondTimer;

    public void ResetRun()
    {
        highestHP = 0;
        enemiesKilled = 0;
        secondsAlive = 0;
        countSeconds = true;
        secondTimer = 1;
    }

    private void Awake()
    {
        if (instance == null)
        {
            // While instance is null, the object persists across scene loads and the totals are
            // reset.
            DontDestroyOnLoad(gameObject);
            ResetRun();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        ply = FindObjectOfType<PlayerMove>();
        // Start needs a PlayerMove with a HealthScript in the scene.
        playerHealth = ply.GetComponent<HealthScript>();
        playerHealth.Death += () => countSeconds = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (playerHealth.Health > highestHP)
        {
            highestHP = playerHealth.Health;
        }
        
        // One second is added each time secondTimer runs out, and the timer refills to exactly 1,
        // so any overshoot is dropped.
        if(countSeconds && secondTimer <= 0)
        {
            secondsAlive++;
            secondTimer = 1;
        }
        secondTimer -= Time.deltaTime;
    
    }
    public static void EndRun()
    {

        SceneManager.LoadScene("End");
    }
}
