/*
 * Drives one enemy that chases the player, holds position to attack, backs off when too close,
 * then returns to chasing. Update picks a state from the 3D distance to the player and ramps a
 * 0..1 acceleration value. FixedUpdate turns that value into a horizontal rigidbody velocity
 * toward the player, or away from it in Flee and Return. HealthScript events play hit and death
 * animations, shake the camera, heal the player and start a timed death that destroys the enemy
 * and spawns pop. RouletteTable.EffectChoosen scales movement through moveMult.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
    public PlayerMove player;

    [SerializeField]
    public EnemyState state;

    private Rigidbody rb;
    public Transform tr;

    [Header("Movement")]
    [SerializeField]
    private AnimationCurve accelCurve;
    [SerializeField]
    private AnimationCurve deccelCurve;
    [SerializeField]
    private Vector2 acceldeccelSpeed;
    [SerializeField]
    private float movSpeed;
    /// <summary>
    /// Movement ramp kept in 0..1 by Update. It rises in Chasing and Flee, falls in Attacking and
    /// Return, and is read through the curves in FixedUpdate.
    /// </summary>
    private float acceleration;

    [Header("Enemy Behavior")]
    [SerializeField]
    private float attackRange;
    [SerializeField]
    private float fleeRange;
    private HealthScript hp;

    [SerializeField]
    private int healAmount;

    [Header("Art")]
    [SerializeField]
    private Animator[] animator;
    [SerializeField]
    private GameObject art;
    [SerializeField, ColorUsage(false, true)]
    private Color outlineCol;
    [SerializeField]
    private Renderer[] outline;

    [SerializeField]
    private GameObject pop;

    private CamShake camShake;

    /// <summary>
    /// Height captured in Start. Update forces the enemy back onto it every frame.
    /// </summary>
    private float yLevel;

    private bool died;
    [SerializeField]
    private float deathTime;
    private float deathTimer;

    public enum EnemyState
    {
        Chasing = 1,
        Attacking = 2,
        Flee = 3,
        Return = 4
    }

    private void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        tr = GetComponent<Transform>();
        hp = GetComponent<HealthScript>();
        // Delegates run in subscription order, so OnDeath runs before the Death lambda below,
        // which also sets died. If the lambda were subscribed first, OnDeath would see died
        // already true and skip the death animation and the timer.
        hp.Death += OnDeath;
        // Cached once here and read every frame by Update and FixedUpdate, and by EnemyWeapon
        // through this field.
        player = FindObjectOfType<PlayerMove>();
        camShake = FindObjectOfType<CamShake>();

        hp.Hurt += SubtleShake;

        RouletteTable.EffectChoosen += SetMoveMult;

        hp.Hurt += _ =>
        {
            foreach (var item in animator)
            {
                if(!died)
                    item.Play("hit");
            }
        };

        // Heals the player through the Health setter, so the player's own Heal event can fire, and
        // counts the kill.
        hp.Death += () =>
        {
            FindObjectOfType<PlayerMove>().GetComponent<HealthScript>().Health += healAmount;
            PlayerRunData.enemiesKilled++;
            died = true;
        };

        // One copy of the first outline material is shared by every outline renderer on this
        // enemy. The colour set through sharedMaterial therefore changes only this enemy's copy.
        Material mat = new Material(outline[0].material);
        foreach (var item in outline)
        {
            item.material = mat;
            item.sharedMaterial.SetColor("_OutlineColor", outlineCol);
        }
    }

    private void OnDisable()
    {
        RouletteTable.EffectChoosen -= SetMoveMult;
    }

    private void SetMoveMult(ChanceAffect affect)
    {
        moveMult = affect.enemyMove;
    }

    private void Start()
    {
        yLevel = transform.position.y;
    }

    private void Update()
    {
        if(!died)
        {  
            // Example: with acceldeccelSpeed.x = 2, acceleration climbs from 0 to full in half a
            // second.
            if(state != EnemyState.Attacking && state != EnemyState.Return)
                acceleration += acceldeccelSpeed.x * Time.deltaTime;
            else
               acceleration -= acceldeccelSpeed.y * Time.deltaTime;

            acceleration = Mathf.Clamp(acceleration, 0, 1);

            Vector3 distance = tr.position - player.transform.position;

            // Return lasts until the slow-down brings acceleration under 0.1, then hands control
            // back to the distance checks as Chasing.
            if (state == EnemyState.Return && acceleration < 0.1f)
                state = EnemyState.Chasing;

            if (state != EnemyState.Return)
            {
                if (state == EnemyState.Flee)
                {
                    // Flee ends only past 75% of attackRange. With attackRange 10, the enemy backs
                    // off until it is more than 7.5 away, then enters Return, which still moves
                    // away while slowing.
                    if (distance.magnitude > attackRange * 0.75f)
                        state = EnemyState.Return;
                }
                else
                {
                    //In range
                    if (distance.magnitude >= fleeRange && distance.magnitude <= attackRange)
                        state = EnemyState.Attacking;

                    //Out of Attack range
                    if (distance.magnitude > attackRange)
                        state = EnemyState.Chasing;

                    //Too close
                    if (distance.magnitude < fleeRange)
                        state = EnemyState.Flee;

                }
            }

            if (rb.velocity.magnitude > 0.1f)
            {
                // Vertical motion is dropped so the art stays upright. The second check skips
                // LookRotation when the flattened vector is zero.
                Vector3 velo = rb.velocity.normalized;
                velo.y = 0;
                if (velo.magnitude > 0f)
                    art.transform.rotation = Quaternion.LookRotation(velo, Vector3.up);
            }

            foreach (var item in animator)
                item.SetFloat("move", rb.velocity.magnitude);


            //Half ahh fix
            tr.position = new Vector3(tr.position.x, yLevel, tr.position.z);
        }
        else
        {
            // OnDeath sets deathTimer to deathTime. Destroy takes effect at the end of the frame,
            // so Instantiate still reads this transform's position.
            if (deathTimer <= 0)
            {
                Destroy(gameObject);
                Instantiate(pop, transform.position, Quaternion.identity);
            }

            deathTimer -= Time.deltaTime;
        }
    }

    private float moveMult = 1;
    private void FixedUpdate()
    {
        if (!died)
        {   
            // Attacking reads deccelCurve while acceleration falls. Return reads accelCurve,
            // although acceleration also falls there.
            float accel = state == EnemyState.Attacking ? deccelCurve.Evaluate(acceleration) : accelCurve.Evaluate(acceleration);
            //Chasing and attacking get to go towards player
            //Fleeing and returning get to flee from player
            int direction = state == EnemyState.Flee || state == EnemyState.Return ? -1 : 1;
            Vector3 moveDir = player.transform.position - tr.position;
            // The vector is normalized before y is zeroed. A height gap between enemy and player
            // therefore lowers the horizontal speed below movSpeed times the curve.
            moveDir = moveDir.normalized;
            moveDir.y = 0;
            rb.velocity = moveDir * movSpeed * accel * direction * moveMult;
        }
        else
        {
            rb.velocity = Vector3.zero;
        }
    }

    private void OnDrawGizmos()
    {
        // tr is assigned only in OnEnable, so in the editor it can still be null here.
        if (tr == null)
            tr = GetComponent<Transform>();

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(tr.position, attackRange);


        Gizmos.color = new Color(1f,0.2F,1f);
        Gizmos.DrawWireSphere(tr.position, fleeRange);

        Gizmos.color = new Color(1f, 0.2F, 1f,0.1f);
        // Faint sphere marking the 75% of attackRange at which Flee turns into Return.
        Gizmos.DrawWireSphere(tr.position, attackRange * 0.75f);
    }

    private void OnDeath()
    {
        // The guard keeps a second Death call from replaying the animation or restarting the
        // countdown.
        if(!died)
        {
            foreach (var item in animator)
                item.Play("death");

            deathTimer = deathTime;

            died = true;
        }
    }

    private void SubtleShake(int amount)
    {
        // Integer division halves the damage: 3 gives an impulse of 1, and 1 gives 0.
        camShake.GenerateImpulse(amount / 2);
    }
}
