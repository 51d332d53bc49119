/*
 * Gives an EnemyScript a timed melee attack. While the enemy's state is Attacking and a random
 * delay has run out, Melee damages the player within meleeRange and plays the attack animation.
 * The next delay is drawn from delayRange and scaled by the multiplier from the latest
 * RouletteTable effect, which is subscribed only while enabled.
 */
using UnityEngine;

[RequireComponent(typeof(EnemyScript))]
public class EnemyMelee : MonoBehaviour
{
    [SerializeField] private Vector2 delayRange;
    private float timer;
    private EnemyScript script;

    [SerializeField] private float meleeRange;
    [SerializeField] private int damage;
    [SerializeField] private Animator[] animator;
    private float fireRateMult = 1;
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

    private void SetFireRate(ChanceAffect affect) { fireRateMult = affect.enemyRateMult; }

    // Update is called once per frame
    void Update()
    {
        foreach(var anim in animator)
        {
            // The animators' attacking flag is true while the cooldown is still running.
            anim.SetBool("attacking", timer > 0);
        }
        
        // The timer keeps running below zero outside the Attacking state, so the enemy strikes at
        // once when it starts attacking.
        if (timer <= 0 && script.state == EnemyScript.EnemyState.Attacking)
        {
            Melee();
            // For example, a draw of 2 s with a multiplier of 0.5 gives a 1 s wait.
            timer = Random.Range(delayRange.x, delayRange.y) * fireRateMult;
        }
        timer -= Time.deltaTime;
    }


    public void Melee()
    {
        if((script.player.transform.position - script.tr.position).magnitude <= meleeRange)
        {
            script.player.GetComponent<HealthScript>().Health -= damage;

            foreach(var anim in animator)
            {
                // An attack animation already playing on layer 0 is not restarted.
                if (!anim.GetCurrentAnimatorStateInfo(0).IsName("attack"))
                {
                    anim.Play("attack");
                }
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, meleeRange);
    }
}
