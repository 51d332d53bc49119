/*
 * Reads aim, shoot and reload input each frame, steers the gun models, and fires bullets from a
 * hand of six bullet types. A reload rolls a new hand from the per-type chances, costs the player
 * health and passes the list to the ammo HealthUIManager. Each shot spends hand[0] and removes the
 * matching chip. One shared timer gates both actions: a shot sets it from fixedFireRate and a
 * reload from fixedReloadTime, each scaled by the last roulette effect's playerRateMult.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PlayerWeapon : MonoBehaviour
{
    #region variables
    private Vector2 aimDirection;
    [SerializeField] private InputActionReference shoot, reload, aim, aimMouseDelta;
    private bool useMouse;

    [SerializeField] private List<BulletChance> chances = new List<BulletChance>();
    public Dictionary<BulletType, int> bulletChances;
    public Dictionary<BulletType, GameObject> bulletPrefab = new Dictionary<BulletType, GameObject>();
    /// <summary>
    /// Static so that HealthUIManager can look up a type's chip model and colour; it is rebuilt
    /// whenever a PlayerWeapon is enabled.
    /// </summary>
    public static Dictionary<BulletType, BulletChance> bulletChanceDic = new Dictionary<BulletType, BulletChance>();

    public List<BulletType> hand;

    private ChanceAffect affector;

    [SerializeField] private float fixedFireRate = 0.75f;
    [SerializeField] private float fixedReloadTime = 1f;
    private float timer;
    private float fireRateMult = 1f;
    [SerializeField] private HealthUIManager ammoUI;

    [SerializeField] private Animator[] guns;

    [SerializeField] private float gunRadius, gunYLevel;
    [SerializeField] private Transform shootPos;

    [SerializeField] private int reloadCost;
    [SerializeField] private Image reloadVisual;
    private bool reloading;

    private PlayerAudio sound;
    #endregion
    #region built-in
    private void OnEnable()
    {
        // Dictionary.Add throws if chances lists the same type twice.
        bulletChances = new Dictionary<BulletType, int>();
        bulletPrefab = new Dictionary<BulletType, GameObject>();
        bulletChanceDic = new Dictionary<BulletType, BulletChance>();
        foreach (BulletChance b in chances)
        {
            bulletChances.Add(b.type, b.chance);
            bulletPrefab.Add(b.type, b.prefab);
            bulletChanceDic.Add(b.type, b);
        }
        // Runs a full reload on enable, including its health cost.
        PopulateHand();
        RouletteTable.EffectChoosen += ApplyEffect;
    }

    private void OnDisable()
    {
        RouletteTable.EffectChoosen -= ApplyEffect;
    }

    private void ApplyEffect(ChanceAffect affect)
    {
        // affector keeps the whole effect, because PopulateHand reads its hand multipliers and the
        // reload bar reads its rate.
        fireRateMult = affect.playerRateMult;
        affector = affect;
    }

    private void Awake()
    {
        sound = GetComponent<PlayerAudio>();
    }

    private void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        aim.asset.Enable();
    }

    public Quaternion lookaheadRotation;

    private void Update()
    {
        #region Mouse agenda

        //If the mouse delta movement is greater than 0.1, use the mouse controls
        if (aimMouseDelta.action.ReadValue<Vector2>().magnitude > 0.1f)
            useMouse = true;
        //else if controller is being used, use controllers
        else if (aim.action.ReadValue<Vector2>().magnitude > 0.1f)
            useMouse = false;


        //if mouse, use mousedelta, else use normal aim
        if (useMouse)
            aimDirection += aimMouseDelta.action.ReadValue<Vector2>() * .01f;
        else if (aim.action.ReadValue<Vector2>().magnitude > 0.1f)
            aimDirection = aim.action.ReadValue<Vector2>() * .5f;

        // Mouse deltas add onto the previous direction before it is renormalised, so the mouse
        // turns the aim gradually. A stick pushed past 0.1 sets the direction outright, and with
        // neither input the last direction is kept.
        aimDirection = aimDirection.normalized;

        lookaheadRotation = Quaternion.LookRotation(new Vector3(aimDirection.x, 0, aimDirection.y), Vector3.up);

        #endregion

        #region Guns model moves
        foreach (Animator gun in guns)
        {
            // Shoot sets this flag on every gun, and clearing it here on the next frame leaves it
            // true for a single Update.
            if (gun.GetBool("shoot"))
            {
                gun.SetBool("shoot", false);
            }
            // The target (-y*r, level, x*r) is the aim direction turned a quarter turn in the
            // horizontal plane, so the guns ride beside the aim on a circle of gunRadius.
            gun.transform.localPosition = Vector3.Slerp(gun.transform.localPosition, new Vector3(aimDirection.y * -gunRadius, gunYLevel, aimDirection.x * gunRadius), 20f * Time.deltaTime);
            gun.transform.rotation = lookaheadRotation;
        }
        #endregion
        #region Weapon Agenda
        if (timer <= 0)
        {
            //if Main weapon is pressed
            if (shoot.action.triggered)
            {
                // Pressing shoot with an empty hand reloads instead.
                if (hand.Count > 0)
                    Shoot();
                else
                    PopulateHand();
            }

            //if reload is pressed
            if (reload.action.triggered)
            {
                PopulateHand();
            }
        }
        if (reloading && timer <= 0)
            reloading = false;

        // fillAmount rises as the timer drains: with a reload time of 1 and a multiplier of 1, a
        // timer of 0.25 shows 0.75.
        reloadVisual.fillAmount = 1f - (timer / (fixedReloadTime * (affector?.playerRateMult ?? 1)));
        reloadVisual.gameObject.SetActive(reloading);
        #endregion
        timer -= Time.deltaTime;
    }

    /// <summary>
    /// Each of the six slots rolls every type on its own. The roll is 0..100 inclusive, so chance
    /// 30 passes 31 times in 101, and even chance 0 passes 1 time in 101. One passing type is
    /// picked uniformly, or Bullet if none pass. Each reload costs reloadCost health.
    /// </summary>
    public void PopulateHand()
    {
        sound.PlayReloadWeapon();
        hand = new List<BulletType>();
        for (int i = 0; i < 6; i++)
        {
            BulletType pickedBullet = BulletType.Bullet;
            List<BulletType> generatedBullets = new List<BulletType>();

            //iterate through the list of weapon
            //the additional multipliers of an effect are multiplies by the base chance and random chance is generated
            foreach (KeyValuePair<BulletType, int> bc in bulletChances)
            {
                if (Random.Range(0, 101) <= bc.Value * (affector?.hand[(int)bc.Key] ?? 1))
                {
                    generatedBullets.Add(bc.Key);
                }
            }

            //If any bullets were generated, pick one of them at random
            if (generatedBullets.Count > 0)
                pickedBullet = generatedBullets[Random.Range(0, generatedBullets.Count)];

            hand.Add(pickedBullet);
        }
        timer = fixedReloadTime * fireRateMult;
        ammoUI.ResetAllChips();
        ammoUI.AddChipAction(hand);

        reloading = true;
        //damage the player
        GetComponent<HealthScript>().Health -= reloadCost;
    }

    public void Shoot()
    {
        reloading = false;
        // First throws on an empty hand, so callers check hand.Count first. A type with no prefab
        // fires nothing, keeps its bullet and leaves the timer unchanged.
        if (bulletPrefab.TryGetValue(hand.First(), out GameObject bullet))
        {
            var b = Instantiate(bullet, shootPos.position, new Quaternion()).GetComponent<BulletScript>();

            b.direction = new Vector3(aimDirection.x, 0, aimDirection.y).normalized;
            b.type = hand.First();
            b.gun = gameObject;
            sound.PlayShootWeapon();
            // hand[0] matches the chip at the end of the ammo list, because that chip was added
            // first, so removing one of each keeps the two aligned.
            hand.Remove(hand[0]);
            ammoUI.RemoveChipAction(1);

            foreach (Animator gun in guns)
            {
                gun.SetBool("shoot", true);
            }
            timer = fixedFireRate * fireRateMult;
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white * 0.5f;
        // Shows gunRadius in the editor while the object is selected.
        Gizmos.DrawWireSphere(transform.position, gunRadius);
    }
    #endregion
}
