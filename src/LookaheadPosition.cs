/*
 * Each frame copies the weapon's lookaheadRotation and places this object multiplier units ahead
 * of the weapon along that facing.
 */
using UnityEngine;

public class LookaheadPosition : MonoBehaviour
{
    public float multiplier;

    public float lerpSpeed;

    [SerializeField]
    private PlayerWeapon weapon;

    private void Update()
    {
        transform.rotation = weapon.lookaheadRotation;
        transform.position = weapon.transform.position + transform.forward * multiplier;
    }
}
