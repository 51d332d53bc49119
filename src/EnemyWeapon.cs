/*
 * Fires projectiles at the player on a random timer, but only while the sibling EnemyScript is in
 * Attacking. The timer counts down every frame whatever the state. After each shot it resets to a
 * random value in delayRange, scaled by the fire-rate multiplier that RouletteTable.EffectChoosen
 * delivers.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyScript))]
public class EnemyWeapon : MonoBehaviour
{
    [SerializeField]
    private Vector2 delayRange;

    private float timer = 0;

    private float fireRateMult = 1;

    private EnemyScript script;

    [SerializeField]
    private GameObject projPrefab;

    [SerializeField]
    private Animator[] animator;
    private void OnEnable()
    {
        script = GetComponent<EnemyScript>();
        timer = Random.Range(delayRange.x, delayRange.y);

        RouletteTable.EffectChoosen += SetFireRate;
    }
    private void OnDisable()
    {
        RouletteTable.EffectChoosen -= SetFireRate;
    }
    private void SetFireRate(ChanceAffect affect)
    {
        fireRateMult = affect.enemyRateMult;
    }
    private void Update()
    {
        foreach (var item in animator)
        {
            // True while the timer is still positive, meaning the weapon is cooling down.
            item.SetBool("attacking", timer > 0);
        }

        // The timer keeps falling below zero outside Attacking, so a shot fires on the first
        // attacking frame.
        if (timer <= 0 && script.state == EnemyScript.EnemyState.Attacking)
        {
            Shoot();
            timer = Random.Range(delayRange.x, delayRange.y) * fireRateMult;
        }

        timer -= Time.deltaTime;
    }

    public void Shoot()
    {
        // Aims along the full 3D vector from the enemy to the player, so any height difference
        // tilts the bullet.
        Instantiate(projPrefab, transform.position, Quaternion.identity).GetComponent<BulletScript>().direction = (script.player.transform.position - script.tr.position).normalized;
        foreach (var item in animator)
        {
            item.Play("attack");
        }
    }
}
