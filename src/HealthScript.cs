/*
 * Keeps an integer health value and turns every change made through the Health setter into events.
 * A drop raises Hurt with the positive amount, spawns a hit text and plays the hurt sound. A rise,
 * or no change, raises Heal unless health was already at maxHealth. The first set at or below zero
 * raises Death. Hurt also starts a colour flash that Update animates over flashTime, and OnDisable
 * drops every subscriber.
 */
using UnityEngine;

public class HealthScript : MonoBehaviour
{
    [SerializeField]
    private int maxHealth;

    public System.Action<int> Hurt;
    public System.Action<int> Heal;
    public System.Action Death;

    [SerializeField]
    private int health;

    public Vector2 addMult = new Vector2(0, 1);

    [SerializeField]
    private GameObject hitText;

    [SerializeField]
    private float hitTextY = 3.5f;

    [SerializeField]
    private Color flashColor = Color.white;

    [SerializeField]
    private float flashTime = 0.1f;
    [SerializeField]
    private AnimationCurve flashCurve;

    [SerializeField]
    private Renderer[] flashers;
    private float flashTimer;
    private bool flash = false;

    [SerializeField]
    private string colorAttribute;

    [SerializeField]
    private GameObject hurtSoundPrefab;

    [SerializeField]
    private GameObject dieSoundPrefab;

    public bool died;

    public int Health
    {
        get 
        {
            return health;
        }
        set
        {
            int oldHealth = health;
            // The setter does not clamp, so a heal can lift health above maxHealth.
            health = value;

            //Took Damage
            if(health - oldHealth < 0)
            {
                Hurt?.Invoke(Mathf.Abs(health - oldHealth));

                // The hit text shows the signed loss times 1000: losing 2 displays -2000.
                Instantiate(hitText, transform.position + Vector3.up * hitTextY, Quaternion.identity).GetComponent<HitText>().number = (health - oldHealth) * 1000;

                if (hurtSoundPrefab != null)
                    Instantiate(hurtSoundPrefab, transform.position, Quaternion.identity);
            }
            //Heal
            else if(oldHealth != maxHealth)
                Heal?.Invoke(Mathf.Abs(health - oldHealth));

            // Death fires on the first set at or below zero only.
            if(health <= 0 && !died)
            {
                if (dieSoundPrefab != null)
                    Instantiate(dieSoundPrefab, transform.position, Quaternion.identity);

                died = true;
                Death?.Invoke();
            }
        }
    }

    private void Start()
    {
        // This goes through the setter, so listeners may receive Heal or Hurt for the jump from
        // the serialized starting value.
        Health = maxHealth;

        foreach (var item in flashers)
            item.material.SetColor(colorAttribute, Vector4.zero);

        died = false;
    }

    private void OnEnable()
    {
        Hurt += amount =>
        {
            flashTimer = flashTime;
            flash = true;
        };
    }

    private void OnDisable()
    {
        // Clears other components' subscriptions too. Those subscribers re-add themselves in their
        // own OnEnable.
        Heal = null;
        Hurt = null;
        Death = null;
    }

    private void Update()
    {
        if (flash)
        {
            if (flashTimer <= 0)
            {
                flash = false;
                return;
            }

            // Progress runs from 0 to 1 as the timer drains. With flashTime 0.1 and 0.05 left, the
            // curve is read at 0.5 and the result blends zero toward flashColor.
            Color col = Color.Lerp(Vector4.zero,flashColor, flashCurve.Evaluate(1-flashTimer / flashTime));
            foreach (var item in flashers)
                item.material.SetColor(colorAttribute, col);
            flashTimer -= Time.deltaTime;
        }
    }
}
