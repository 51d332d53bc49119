/*
 * Runs a roulette wheel between waves. At the end of a wave it fills every slot with a random
 * effect, spins a ball and raises EffectChoosen with the slot the ball stops on. The wheel's state
 * is a single angle. Update moves it on by intensity times an AnimationCurve, read from 1 down to
 * 0 as the spin timer runs out. Update also places the ball on a circle, makes it hop near slot
 * edges and lights the slot under it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChanceAffect
{
    /// <summary>
    /// Multiplies each bullet type's chance in PlayerWeapon.PopulateHand and is indexed by the
    /// BulletType cast to int, so the entry order must follow that enum.
    /// </summary>
    public float[] hand = new float[]
    {
        1,      //Bullet
        1,      //Electrical
        1,      //Explosive
        1,      //Blank
        1,      //Backfire
        1,      //Boomerang
        1,      //Nuke

    };
    public Vector2 healthAddMult = Vector2.right;
    public float enemyMove = 1;
    public float playerMove = 1;
    public float enemyRateMult = 1;
    public float playerRateMult = 1;
    public List<FixedWaveSpawner.EnemyGroup> additionalSpawn;
    [ColorUsage(false, true)]
    public Color color;
    public string name = "";
    public string text = "";
}
public class RouletteTable : MonoBehaviour
{
    public static Action<float> StartSpin;
    public static Action EndSpin;

    [SerializeField] private AnimationCurve ballTravel;
    private float ballYAdd;
    [SerializeField] private float ballDefaultY, radius;
    [SerializeField] private float ballYGravity = 1;
    [SerializeField] private GameObject ball;
    [SerializeField] private Vector2 ballRandIntensity;

    [SerializeField] private float hopMult = .2f;

    public List<ChanceAffect> appliedEffects;
    [SerializeField] private List<ChanceAffect> effects;
    [SerializeField] private Vector2 time;
    private float timeTaken;

    [SerializeField] private float angle;

    [SerializeField] private List<TwoMeshRenderer> slots;
    private List<ChanceAffect> effectsBySlot;
    private Dictionary<TwoMeshRenderer, ChanceAffect> slotAffectDic;
    [Serializable]
    public class TwoMeshRenderer
    {
        public MeshRenderer face;
        public MeshRenderer glow;
    }
    public static Action<ChanceAffect> EffectChoosen;
    [SerializeField] private float ballHop;
    [SerializeField] private float ballHopSpeed;
    [SerializeField] private TextMeshProUGUI modeText;
    [SerializeField] private float ballGlowOffset;

    private float intensity;
    #region RunChance
    private bool running;
    private float timer;
    #endregion
    [SerializeField] private AudioSource audioSource;

    private void OnEnable()
    {
        PopulateSlots();
        FixedWaveSpawner.EndWave += OnEndWave;
        FixedWaveSpawner.StartWave += OnStartWave;
        // Every chosen effect also spawns its additionalSpawn groups, enemyCount of each prefab,
        // through the first FixedWaveSpawner found.
        EffectChoosen += affect =>
        {
            var spawn = FindObjectOfType<FixedWaveSpawner>();
            foreach (var group in affect.additionalSpawn)
            {
                for (int i = 0; i < group.enemyCount; i++)
                {
                    spawn.SpawnEnemy(group.enemyPrefab);
                }
            }
        };
    }
    private void OnEndWave(bool _)
    {
        PopulateSlots();
        RunChance();
    }
    private void OnStartWave(FixedWaveSpawner.Wave _)
    {
        appliedEffects = new List<ChanceAffect>();
    }
    private void Start()
    {
        angle = 0;
    }
    /// <summary>
    /// Leaves the spawner's events, and clears its own static events for every subscriber,
    /// including other classes' handlers, so none outlive this table.
    /// </summary>
    private void OnDisable()
    {
        FixedWaveSpawner.EndWave -= OnEndWave;
        FixedWaveSpawner.StartWave -= OnStartWave;
        EffectChoosen = null;
        StartSpin = null;
        EndSpin = null;
    }

    public void PopulateSlots()
    {
        effectsBySlot = new List<ChanceAffect>();
        slotAffectDic = new Dictionary<TwoMeshRenderer, ChanceAffect>();
        foreach (TwoMeshRenderer mr in slots)
        {
            // Slots draw independently, so one effect can fill several slots; slotAffectDic.Add
            // throws if slots lists the same renderer twice.
            var effect = effects[UnityEngine.Random.Range(0, effects.Count)];
            effectsBySlot.Add(effect);
            slotAffectDic.Add(mr, effect);
        }
    }

    public void RunChance()
    {
        intensity = UnityEngine.Random.Range(ballRandIntensity.x, ballRandIntensity.y);
        running = true;
        timeTaken = UnityEngine.Random.Range(time.x, time.y);
        timer = timeTaken;

        StartSpin?.Invoke(timeTaken);
        if (audioSource != null)
        {
            audioSource.Play();
        }
    }

    private void Update()
    {
        angle = Mathf.Abs(angle % 360);
        //Ball Travel
        #region Ball Travel
        ballYAdd += ballYGravity * Time.deltaTime;
        // ballYAdd works as a vertical speed: gravity accumulates into it, it moves the ball, and
        // landing at ballDefaultY sets it back to zero.
        ball.transform.position += Vector3.up * ballYAdd * Time.deltaTime;

        float degreesPerItem = 360f / effectsBySlot.Count;
        // Adding half a slot puts the ball at slot centres: with 8 slots of 45 degrees, an angle
        // of 0 places it at 22.5 degrees.
        float degree = (angle + degreesPerItem * .5f) * Mathf.Deg2Rad;
        Vector3 pos = new Vector3(
            Mathf.Sin(degree) * radius,
            ball.transform.position.y - transform.position.y,
            Mathf.Cos(degree) * radius
            );
        ball.transform.position = transform.position + pos;
        pos.y = 0;
        if (ball.transform.position.y < transform.position.y + ballDefaultY)
        {
            ballYAdd = 0;
            ball.transform.position = new Vector3(
                ball.transform.position.x,
                transform.position.y + ballDefaultY,
            ball.transform.position.z);
        }

        // True within hopMult of a slot on either side of a boundary: with 45-degree slots and
        // hopMult 0.2, that means angle % 45 is at least 36 or at most 9.
        if (angle % degreesPerItem >= degreesPerItem * (1 - hopMult) ||
            angle % degreesPerItem <= degreesPerItem * hopMult)
        {
            // While the curve stays above ballHopSpeed, the ball gets an upward kick in proportion
            // to it; below that, the angle is pushed on by intensity per second so the ball does
            // not rest on a boundary.
            if (ballTravel.Evaluate(timer / timeTaken) > ballHopSpeed)
            {
                ballYAdd = ballHop * ((intensity * ballTravel.Evaluate(timer / timeTaken)) / ballHopSpeed);
            }
            else
            {
                angle += Time.deltaTime * intensity;
            }
        }
        #endregion

        if (running)
        {
            //gameflow power
            angle += intensity * ballTravel.Evaluate(timer / timeTaken);

            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                running = false;
                ChanceOutput();
            }
        }

        // Uses the same rounding as ChanceOutput: with 45-degree slots, an angle of 100 gives
        // 2.22, which rounds to 2, and the slot counted as 1 lights up.
        var currentIndex = Mathf.RoundToInt((angle % 360) / degreesPerItem);
        var i = 0;
        foreach (var kvp in slotAffectDic)
        {
            kvp.Key.face.material.color = kvp.Value.color;
            kvp.Key.glow.gameObject.SetActive(false);
            if (i == currentIndex - 1)
            {
                kvp.Key.glow.material.SetColor("_Color", kvp.Value.color);
                kvp.Key.glow.gameObject.SetActive(true);
            }
            i++;
        }
    }

    public void ChanceOutput()
    {
        float degreesPerItem = 360f / effectsBySlot.Count;
        int index = Mathf.RoundToInt((angle % 360) / degreesPerItem);
        // A negative index nudges the angle on by 2 degrees and recomputes.
        if (index < 0)
        {
            angle += 2;
            ChanceOutput();
            return;
        }
        // Rounding gives 0 to count, so subtracting one and clamping picks a slot: with 8 slots,
        // an angle of 350 gives 7.78, which rounds to 8 and picks slot 7, while an angle of 10
        // rounds to 0 and clamps to slot 0.
        index = Mathf.Clamp(index - 1, 0, effectsBySlot.Count - 1);
        EffectChoosen?.Invoke(effectsBySlot[index]);
        modeText.text = effectsBySlot[index].text;
        modeText.color = effectsBySlot[index].color;
        EndSpin?.Invoke();
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the ball's floor circle at ballDefaultY as 360 one-degree segments.
        for (int i = 0; i < 360; i++)
        {
            Gizmos.DrawLine(transform.position + Vector3.up * ballDefaultY + new Vector3(Mathf.Cos(i * Mathf.Deg2Rad), 0, Mathf.Sin(i * Mathf.Deg2Rad)) * radius,
                transform.position + new Vector3(Mathf.Cos((i + 1) * Mathf.Deg2Rad), 0, Mathf.Sin((i + 1) * Mathf.Deg2Rad)) * radius + Vector3.up * ballDefaultY);
        }
    }
}
