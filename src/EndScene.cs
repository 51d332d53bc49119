/*
 * Plays the end-of-run tally from PlayerRunData's static totals in four timed phases: seconds
 * alive, highest HP, kills, then a score of seconds plus highest HP, times kills. While a phase's
 * timer runs down, its number counts up from zero; when the timer runs out, the next phase begins
 * with its own duration. A label pops to scaleEnd as its rising value passes close to a whole
 * number, then eases back to normal size. Start also unlocks the cursor.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class EndScene : MonoBehaviour
{
    [SerializeField] private float finishTime = 1.0f;
    [SerializeField] private float finishHealth = 0.75f;
    [SerializeField] private float finishMult = 0.4f;
    [SerializeField] private float finishScore = 1f;
    [SerializeField] private TextMeshProUGUI time;
    [SerializeField] private TextMeshProUGUI health;
    [SerializeField] private TextMeshProUGUI kills;
    [SerializeField] private TextMeshProUGUI score;
    [SerializeField] private float resetScale = 0.1f;
    [SerializeField] private float normalizeScale = 0.3f;
    [SerializeField] private float scaleEnd = 1.1f;
    private float timer;
    /// <summary>
    /// 0 counts time, 1 health, 2 kills and 3 score; above 3 no branch matches, so the numbers stay
    /// where they ended.
    /// </summary>
    [SerializeField] private int phase;
    private float timeNumb;
    private float healthNumb;
    private float killsNumb;
    private float scoreNumb;


    public void RestartGame()
    {
        SceneManager.LoadScene("Title");
    }

    // Start is called before the first frame update
    void Start()
    {
        time.text = "+ 0s";
        health.text = "+ 0$";
        kills.text = "x 0";
        score.text = "0";
        timeNumb = 0;
        healthNumb = 0;
        killsNumb = 0;
        scoreNumb = 0;
        timer = finishTime;
        // The score stays hidden until its phase begins.
        score.transform.localScale = Vector3.zero;

        Cursor.lockState = CursorLockMode.None;
    }
    /// <summary>
    /// Enlarges only the label of the current phase; Update then eases it back.
    /// </summary>
    private void Bigify()
    {
        if(phase == 0)
        {
            time.transform.localScale = Vector3.one * scaleEnd;
        }
        if (phase == 1)
        {
            health.transform.localScale = Vector3.one * scaleEnd;
        }
        if (phase == 2)
        {
            kills.transform.localScale = Vector3.one * scaleEnd;
        }
        if (phase == 3)
        {
            score.transform.localScale = Vector3.one * scaleEnd;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // When the timer runs out, it is given the next phase's duration; finishing phase 3 pops
        // the score to double size.
        if (timer <= 0)
        {
            if(phase == 0)
            {
                timer = finishHealth;
            }
            if (phase == 1)
            {
                timer = finishMult;
            }
            if (phase == 2)
            {
                timer = finishScore;
            }
            if (phase == 3)
            {
                timer = 0;
                score.transform.localScale = Vector3.one * 2;
            }
            phase++;
        }
        // Counted down before the values below, so a phase's last value uses a timer at or below
        // zero and lands on the full run value.
        timer -= Time.deltaTime;
        // The labels ease back to normal size over about normalizeScale seconds.
        time.transform.localScale = Vector3.Lerp(time.transform.localScale, Vector3.one, Time.deltaTime / normalizeScale);
        health.transform.localScale = Vector3.Lerp(health.transform.localScale, Vector3.one, Time.deltaTime / normalizeScale);

        kills.transform.localScale = Vector3.Lerp(kills.transform.localScale, Vector3.one, Time.deltaTime / normalizeScale);          

        if (phase > 2)
        {
            score.transform.localScale = Vector3.Lerp(score.transform.localScale, Vector3.one, Time.deltaTime / normalizeScale);
        }
        float val = 0;
        if (phase == 0)
        {
            // Lerp clamps, so with secondsAlive 40, finishTime 1 and 0.25 s left the display shows
            // 30, and it reaches 40 once the timer drops to zero or below.
            timeNumb = Mathf.Lerp(0, PlayerRunData.secondsAlive, 1 - timer / finishTime);
            val = timeNumb;
        }
        if (phase == 1 )
        {
            healthNumb = Mathf.Lerp(0, PlayerRunData.highestHP, 1 - timer / finishHealth);
            val = healthNumb;
        }
        if (phase == 2)
        {
            killsNumb = Mathf.Lerp(0, PlayerRunData.enemiesKilled, 1 - timer / finishMult);
            val = killsNumb;
        }
        if(phase == 3)
        {
           scoreNumb = Mathf.Lerp(0,( PlayerRunData.secondsAlive + PlayerRunData.highestHP) * PlayerRunData.enemiesKilled, 1 - timer / finishScore);
           val = scoreNumb;
        }
        // A label pops when the value lies within 0.2 of a whole number but not exactly on it; for
        // example, 29.85 triggers a pop.
        if(Mathf.Abs(Mathf.RoundToInt(val) - val) > 0 && Mathf.Abs(Mathf.RoundToInt(val) - val) <= 0.2f)
        {
            Bigify();
        }

        time.text = "+ " + Mathf.RoundToInt(timeNumb).ToString() + "s";
        health.text = "+ " + Mathf.RoundToInt(healthNumb).ToString() + "$";
        kills.text = "X " + Mathf.RoundToInt(killsNumb).ToString();
        score.text = Mathf.RoundToInt(scoreNumb).ToString();        
    }
}
