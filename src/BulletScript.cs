/*
 * Drives one projectile whose behaviour is chosen by its BulletType. Each physics step sets the
 * Rigidbody velocity by type and shrinks or grows the bullet along sizeOverLifetime. Each frame
 * counts lifetime down, aims and spins the mesh, and tints the outline and area sphere. Contacts
 * with objects holding a HealthScript deal damage, spaced by attackTimer, which Hurt resets. When
 * life runs out, Explosive and Nuke go through Explode, which damages every EnemyScript within
 * explosionRadius; the other types go through DestroyBullet. Blank and Backfire read gun, so it
 * must be set before Start.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Each value picks a branch in FixedUpdate, OnTriggerEnter and the end-of-life step in Update.
/// </summary>
public enum BulletType
{
    Bullet,
    Electrical,
    Explosive,
    Blank,
    Backfire,
    Boomerang,
    Nuke,
}

public class BulletScript : MonoBehaviour
{
    [SerializeField] private float lifeTime = 5;
    [SerializeField] private float angle = 5;

    public GameObject gun;

    public BulletType type;

    [SerializeField] private int damage;

    public Vector3 direction;

    [SerializeField] private float movSpeed;
    private Rigidbody rb;
    /// <summary>
    /// Targets of an Electrical bullet in visiting order. It starts empty rather than null, so the
    /// Length checks in FixedUpdate work before the first reshuffle.
    /// </summary>
    private EnemyScript[] electricalTouch = new EnemyScript[0];
    private float startLife;
    private int electricalIndex;
    private float attackTimer;

    [SerializeField] private float attackDelay = 1;

    [SerializeField] private float explosionRadius = 5;

    /// <summary>
    /// Lets a Boomerang pass through the player until it first touches something else.
    /// </summary>
    private bool firstCollision = true;

    [SerializeField, ColorUsage(false, true)] private Color outlineCol;
    [SerializeField] private MeshRenderer[] outline;
    [SerializeField] private Vector3 rotationSpeeds;
    [SerializeField] private Vector3 rotationWiggle;
    [SerializeField] private Vector3 rotationWiggleIntensity;
    /// <summary>
    /// Spin in degrees per axis, grown by rotationSpeeds each frame and added on top of the
    /// velocity-facing rotation.
    /// </summary>
    private Vector3 angleAdds;
    [SerializeField] private AnimationCurve AOE_alpha;
    [SerializeField] private MeshRenderer AOE_sphere;
    [SerializeField] private GameObject popVFX;
    [SerializeField] private GameObject explosionVFX;
    [SerializeField] private AnimationCurve sizeOverLifetime;
    [SerializeField] private AudioClip onHitSound;
    [SerializeField] private GameObject audioPlayer;
    private void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Start is called before the first frame update
    void Start()
    {
        firstCollision = true;
        // Read before the Blank and Backfire steps, so the size and fade ratios divide by the full
        // lifetime and never by zero.
        startLife = lifeTime;
        if (type == BulletType.Blank)
        {
            transform.parent = gun.transform;
        }
        if (type == BulletType.Backfire)
        {
            // With no lifetime left, the first Update sends a Backfire through DestroyBullet,
            // which hurts the player and explodes.
            lifeTime = 0;
        }
        electricalTouch = FindObjectsOfType<EnemyScript>();

        // One copy of the first renderer's material is given to all outline renderers, so setting
        // the colour on sharedMaterial tints only this bullet's outline.
        Material outlineMaterial = new Material(outline[0].material);
        foreach (MeshRenderer outlineRenderer in outline)
        {
            outlineRenderer.material = outlineMaterial;
            outlineRenderer.sharedMaterial.SetColor("_OutlineColor", outlineCol);
        }

        if (type == BulletType.Blank)
        {
            // A Blank never flies: it pops in place as soon as its outline colour is set.
            DestroyBullet();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Count down life time, if zero the bullet dies
        if (lifeTime <= 0)
        {
            // Destroy is deferred to the end of the frame, so the rest of this Update still runs
            // after the bullet ends.
            if (type == BulletType.Explosive || type == BulletType.Nuke)
            {
                Explode();
            }
            else
            {

                DestroyBullet();
            }
        }
        lifeTime -= Time.deltaTime;

        Color current = outlineCol;
        if(type == BulletType.Nuke)
        {
            // Recolours the copy that Start made, with no new material each frame.
            Material outlineMaterial = outline[0].sharedMaterial;
            // (sin + 1) / 2 maps time to a hue between 0 and 1, so the Nuke cycles through fully
            // saturated colours; at time 0 the hue is 0.5.
            current = Color.HSVToRGB((Mathf.Sin(Time.time) + 1)/2, 1, 1);
            foreach (MeshRenderer outlineRenderer in outline)
            {
                outlineRenderer.material = outlineMaterial;
                outlineRenderer.sharedMaterial.SetColor("_OutlineColor", current);
            }
        }

        transform.rotation = Quaternion.LookRotation(rb.velocity, Vector3.up);
        // Adds yaw about up, pitch about right and roll about forward, each being angleAdds plus a
        // sine wiggle whose amplitude in degrees is rotationWiggleIntensity.
        transform.rotation *= Quaternion.AngleAxis(angleAdds.x + Mathf.Sin(Time.time * rotationWiggle.x) * rotationWiggleIntensity.x, Vector3.up) *Quaternion.AngleAxis(angleAdds.y + Mathf.Sin(Time.time * rotationWiggle.y) * rotationWiggleIntensity.y, Vector3.right) * Quaternion.AngleAxis(angleAdds.z + Mathf.Sin(Time.time * rotationWiggle.z)* rotationWiggleIntensity.z, Vector3.forward);
        angleAdds += rotationSpeeds * Time.deltaTime;

        if (type == BulletType.Explosive || type == BulletType.Nuke)
        {
            // The alpha comes from the curve at the remaining fraction of life; for example, 2 s
            // left of 5 evaluates at 0.4. This writes to the shared material, so every renderer
            // using it changes too.
            AOE_sphere.sharedMaterial.color = new Color(current.r, current.g, current.b, AOE_alpha.Evaluate(lifeTime / startLife));
        }
    }

    /// <summary>
    /// Sorting by a random key shuffles the enemies, and the chain restarts at the first one.
    /// </summary>
    private void ResetElectrical()
    {
        electricalTouch = FindObjectsOfType<EnemyScript>().OrderBy(x => Random.Range(0f, 1f)).ToArray();
        electricalIndex = 0;
    }

    private void FixedUpdate()
    {
        switch (type)
        {
            case BulletType.Bullet:
                rb.velocity = direction.normalized * movSpeed;
                break;
            case BulletType.Boomerang:
                rb.velocity = direction.normalized * movSpeed;
                // The heading turns angle degrees about up on every physics step; with angle 5 it
                // makes a full circle every 72 steps.
                direction = Quaternion.AngleAxis(angle, Vector3.up) * direction;
                break;
            case BulletType.Electrical:
                // Reshuffles when enemies have spawned or died since the last shuffle, or once
                // every target has been visited.
                if (electricalTouch.Length != FindObjectsOfType<EnemyScript>().Length)
                {
                    ResetElectrical();
                }
                if (electricalIndex >= electricalTouch.Length)
                {
                    ResetElectrical();
                }

                // Chaining needs at least two enemies. The bullet steers at the current target and
                // moves on once it is within 1 unit of that target's tr position.
                if (electricalTouch.Length > 1)
                {
                    if (electricalTouch[electricalIndex] != null)
                    {
                        direction = (electricalTouch[electricalIndex].transform.position - transform.position).normalized;
                        if ((electricalTouch[electricalIndex].tr.position - transform.position).magnitude <= 1)
                        {
                            electricalIndex++;
                        }
                    }
                    else
                    {
                        // A destroyed target leaves a null slot, so the list is rebuilt.
                        ResetElectrical();
                    }

                }
                else
                {
                    // With at most one enemy left, a bullet that has already reached a target
                    // pops; one that never reached any keeps its heading.
                    if (electricalIndex > 0)
                    {
                        DestroyBullet();
                    }
                }
                rb.velocity = direction.normalized * movSpeed;
                break;
            case BulletType.Explosive:
                rb.velocity = direction.normalized * movSpeed;
                break;
            case BulletType.Nuke:
                rb.velocity = direction.normalized * movSpeed;
                break;
            case BulletType.Blank:
                rb.velocity = Vector3.zero;
                break;
            case BulletType.Backfire:
                // Lerp clamps lifeTime to 0..1: at 1 or more the bullet heads straight for the
                // gun, at 0 or less it follows direction, and the speed stays at 1 without
                // movSpeed.
                rb.velocity = Vector3.Lerp(direction.normalized, (gun.transform.position - transform.position).normalized, lifeTime);
                break;

        }
        // Scale follows elapsed life, so with 2 s left of 5 the curve is read at 0.6.
        transform.localScale = Vector3.one * sizeOverLifetime.Evaluate(1-(lifeTime / startLife));

        attackTimer -= Time.deltaTime;
    }


    private void OnTriggerEnter(Collider other)
    {
        // Boomerang contacts with a PlayerMove are ignored until the first other contact; after
        // that the player can be hit as well.
        if (firstCollision)
        {
            if (type == BulletType.Boomerang && other.gameObject.TryGetComponent<PlayerMove>(out PlayerMove p))
            {
                return;
            }
            else
            {
                firstCollision = false;
            }
        }

        // Every damaging contact resets the timer, so an Electrical or Boomerang bullet that
        // survives a hit can strike at most once per attackDelay.
        if (attackTimer <= 0)
        {
            HealthScript hpBar;
            if (other.TryGetComponent<HealthScript>(out hpBar))
            {
                switch (type)
                {
                    case BulletType.Bullet:
                        Hurt(hpBar);
                        DestroyBullet();
                        break;
                    case BulletType.Electrical:
                        // Electrical and Boomerang bullets lose one second of life per hit instead
                        // of being destroyed.
                        lifeTime -= 1;
                        Hurt(hpBar);

                        break;
                    case BulletType.Explosive:
                        // The touched object takes no direct damage here; Explode hurts only
                        // EnemyScripts inside the radius.
                        Explode();
                        break;
                    case BulletType.Nuke:
                        Explode();
                        break;
                    case BulletType.Backfire:
                        Hurt(hpBar);
                        DestroyBullet();
                        break;
                    case BulletType.Boomerang:
                        Hurt(hpBar);
                        lifeTime -= 1;
                        break;
                    default:
                        break;
                }
                attackTimer = attackDelay;
            }

        }
    }

    /// <summary>
    /// A null health is skipped, but the attack timer still resets.
    /// </summary>
    public void Hurt(HealthScript hp)
    {
        if (hp != null)
        {
            hp.Health -= damage;
        }
        attackTimer = attackDelay;

    }

    public void Explode()
    {
        // The sound is optional; the clip is set on the spawned copy after Instantiate.
        if (audioPlayer)
        {
            GameObject g = Instantiate(audioPlayer, transform.position, Quaternion.identity);
            g.GetComponent<AudioSource>().clip = onHitSound;
        }
        


        EnemyScript[] enemies = FindObjectsOfType<EnemyScript>();
        foreach (var enemy in enemies)
        {
            // An enemy exactly at the radius is included, and each enemy in range is hurt once.
            if ((enemy.transform.position - transform.position).magnitude <= explosionRadius)
            {
                Hurt(enemy.GetComponent<HealthScript>());
            }
        }
        Instantiate(explosionVFX, transform.position, new Quaternion());
        Destroy(gameObject);
    }

    public void DestroyBullet()
    {
        if(type == BulletType.Backfire)
        {
            // Ending a Backfire costs the player damage and then explodes as well, so it needs one
            // PlayerMove with a HealthScript in the scene.
            FindObjectOfType<PlayerMove>().GetComponent<HealthScript>().Health -= damage;
            Explode();
        }
        else
        {
            Instantiate(popVFX, transform.position, new Quaternion());
            Destroy(gameObject);
        }
        
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red * 0.5f;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
