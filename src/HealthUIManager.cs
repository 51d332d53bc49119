/*
 * Keeps a stack of chip objects in step with counts from a HealthScript's Heal and Hurt events and
 * with the ammo hand from PlayerWeapon. Adding and removing run as coroutines that create or
 * destroy one chip per step and then wait, so several calls can overlap. New chips go to index 0
 * and the oldest sits at the end, where it rests at spawnpoint plus minChipOffset; each other
 * chip's lowestPos is one chipOffset above the chip after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthUIManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private bool healTrigger = true;
    [SerializeField] private GameObject chipPref;
    [SerializeField] private Transform spawnpoint;
    [SerializeField] private Vector3 chipOffset, minChipOffset;

    public List<PokerchipUI> chips = new List<PokerchipUI>();

    [SerializeField] private float addDelay = 0.05f;
    [SerializeField] private float removeDelay = 0.01f;

    [SerializeField] private float outlineHeight = 0.001f;

    [SerializeField] private float chipComboPitch = 1f;
    /// <summary>
    /// Counts chips added in quick succession; Update zeroes it once chipComboTimer runs out.
    /// </summary>
    private int chipCombo = 0;
    private float chipComboTimer = 0f;
    [SerializeField] private float chipComboDelay;

    private Dictionary<int, bool> nukeOffset = null;

    #endregion
    #region BuiltIn
    private void OnEnable()
    {
        // Subscribes only when healTrigger is set, so an instance used for ammo ignores health
        // events.
        var player = FindAnyObjectByType<PlayerMove>().GetComponent<HealthScript>();

        if (healTrigger)
        {
            player.Heal += AddChipAction;
            player.Hurt += RemoveChipAction;
        }
    }

    private void Update()
    {
        chipComboTimer -= Time.deltaTime;
        if (chipComboTimer <= 0)
        {
            chipCombo = 0;
        }
    }
    #endregion
    #region Actions
    public void AddChipAction(int count)
    {
        StartCoroutine(AddChip(count));
    }
    public void AddChipAction(List<BulletType> bullets)
    {
        StartCoroutine(AddChip(bullets));
    }

    public void RemoveChipAction(int count)
    {
        StartCoroutine(RemoveChip(count));
    }

    /// <summary>
    /// Destroys every chip at once, unlike RemoveChip, which works from the end over several
    /// frames.
    /// </summary>
    public void ResetAllChips()
    {
        foreach (var item in chips)
        {
            Destroy(item.gameObject);
        }
        chips = new List<PokerchipUI>();
    }
    #endregion
    #region Coroutines
    private IEnumerator AddChip(int chipAmount)
    {
        for (int i = 0; i < chipAmount; i++)
        {
            var chip = Instantiate(chipPref, spawnpoint.position, Quaternion.identity).GetComponent<PokerchipUI>();

            // With chipComboPitch 1, three chips added within chipComboDelay of each other get
            // pitch 1, 2 and 3, and each chip restarts the timer.
            chipCombo++;
            chip.pitchShift = chipCombo * chipComboPitch;
            chipComboTimer = chipComboDelay;

            // Inserting at the front makes chips[1] the previous newest chip, so the new chip sits
            // one chipOffset above it.
            chips.Insert(0, chip);
            if (chips.Count == 1)
            {
                chip.lowestPos = spawnpoint.position + minChipOffset;
            }
            else
            {
                chip.lowestPos = chips[1].lowestPos + chipOffset;
            }
            yield return new WaitForSeconds(addDelay);
        }
    }

    private IEnumerator AddChip(List<BulletType> bullets)
    {
        nukeOffset = null;
        for (int i = 0; i < bullets.Count; i++)
        {
            var chip = Instantiate(chipPref, spawnpoint.position, Quaternion.identity).GetComponent<PokerchipUI>();

            // Reads the static table that PlayerWeapon fills in OnEnable.
            chip.modelToSpawn = PlayerWeapon.bulletChanceDic[bullets[i]].model;
            chip.hasOutline = true;
            chip.outlineHeight = outlineHeight;
            chip.outlineColor = PlayerWeapon.bulletChanceDic[bullets[i]].color;
            chip.transform.parent = transform;

            chips.Insert(0, chip);
            if (chips.Count == 1)
            {
                chip.lowestPos = spawnpoint.position + minChipOffset;
            }
            else
            {
                chip.lowestPos = chips[1].lowestPos + chipOffset;
            }

            yield return new WaitForSeconds(addDelay);
        }
    }

    private IEnumerator RemoveChip(int chipAmount)
    {
        for (int i = 0; i < chipAmount; i++)
        {
            // Stops early when more chips are asked for than exist.
            if (chips.Count < 1) break;
            Destroy(chips[chips.Count - 1].gameObject);
            chips.RemoveAt(chips.Count - 1);
            // Works back from the end, so each remaining chip drops one chipOffset: the new last
            // chip takes the base position and each earlier chip sits above the one after it.
            for (int j = chips.Count - 1; j >= 0; j--)
            {
                if (j == chips.Count - 1)
                {
                    chips[j].lowestPos = spawnpoint.position + minChipOffset;
                }
                else
                {
                    chips[j].lowestPos = chips[j + 1].lowestPos + chipOffset;
                }
            }
            yield return new WaitForSeconds(removeDelay);
        }
    }
    #endregion
}
