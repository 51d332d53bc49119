/*
 * Moves the player on the XZ plane from an Input System action. Update smooths the stick input,
 * ramps a 0..1 acceleration while input is past a 0.2 deadzone, and stores a facing direction.
 * FixedUpdate turns these into a rigidbody velocity through the curves. HealthScript events drive
 * camera shake, the hit animation and a timed death that ends the run. RouletteTable.EffectChoosen
 * sets the movement multiplier and the health addMult.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public class PlayerMove : MonoBehaviour
{
    [SerializeField]
    private float moveSpeed = 15f;
    [SerializeField]
    private AnimationCurve accelCurve;
    [SerializeField]
    private AnimationCurve deccelCurve;
    [SerializeField]
    private Vector2 acceldeccelSpeed;
    private float acceleration;

    private Vector2 input;
    /// <summary>
    /// Holds its last value when input falls under the deadzone, so the player slides on in that
    /// direction while slowing.
    /// </summary>
    public Vector2 direction;

    private Rigidbody rb;

    [SerializeField]
    private InputActionReference move;

    private float moveMult = 1;
    [SerializeField]
    private GameObject art;
    [SerializeField]
    private Animator animator;

    private HealthScript hp;
    private CamShake camShake;

    private Transform tr;
    private float yLevel;

    private bool died;
    [SerializeField]
    private float timeToDie;
    private float deathTimer;

    void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        hp = GetComponent<HealthScript>();
        camShake = FindObjectOfType<CamShake>();
        move.asset.Enable();
        
        RouletteTable.EffectChoosen += ApplyEffect;

        // The camera shakes by the full damage amount, whereas enemies use half.
        hp.Hurt += camShake.GenerateImpulse;

        hp.Hurt += _ =>
        {
            if (!died)
                animator.Play("hit");
        };

        hp.Death += () =>
        {
            // Starts the death countdown and animation only once. The timer then runs in Update
            // until PlayerRunData.EndRun is called.
            if (!died)
            {
                deathTimer = timeToDie;
                animator.Play("die");
            }

            died = true;
        };

        tr = transform;
    }
    private void OnDisable()
    {
        RouletteTable.EffectChoosen -= ApplyEffect;
    }
    private void ApplyEffect(ChanceAffect affect)
    {
        GetComponent<HealthScript>().addMult = affect.healthAddMult;
        moveMult = affect.playerMove;
    }
    private void Start()
    {
        yLevel = transform.position.y;
        died = false;
    }
    // Update is called once per frame
    void Update()
    {
        if (!died)
        {
            // Eases toward the raw stick value by 10 × deltaTime per frame, about one sixth of the
            // gap at 60 fps.
            input = Vector2.Lerp(input, move.action.ReadValue<Vector2>(), 10 * Time.deltaTime);

            if (input.magnitude > 0.2f)
                acceleration += acceldeccelSpeed.x * Time.deltaTime;
            else
                acceleration -= acceldeccelSpeed.y * Time.deltaTime;

            acceleration = Mathf.Clamp(acceleration, 0, 1);

            if (input.magnitude > 0.2f)
            {
                // moveMult is applied here and again in FixedUpdate, so a multiplier of 1.5 scales
                // speed by 2.25. A multiplier of 0 gives a zero direction, so the rotation is
                // skipped.
                direction = input * moveMult;
                if (direction.magnitude > 0)
                    art.transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.y), Vector3.up);
            }

            // The animator gets the smoothed input strength, which PlayerAudio reads back for
            // footstep volume.
            animator.SetFloat("move", input.magnitude);

            //jank ahh but ye
            tr.position = new Vector3(tr.position.x, yLevel, tr.position.z);
        }
        else
        {
            // EndRun is called on every frame once the timer has run out.
            if (deathTimer <= 0)
                PlayerRunData.EndRun();

            deathTimer -= Time.deltaTime;
        }
    }

    private void FixedUpdate()
    {
        if(!died)
        {
            // The slow-down curve takes over under Update's 0.2 deadzone.
            float accel = input.magnitude > 0.2f ? accelCurve.Evaluate(acceleration) : deccelCurve.Evaluate(acceleration);
            rb.velocity = new Vector3(direction.x, 0, direction.y) * moveSpeed * accel * moveMult;
        }
        else
        {
            rb.velocity = Vector3.zero;
        }
    }
}
