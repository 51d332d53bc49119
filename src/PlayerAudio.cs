/*
 * Plays the player's sounds. Gunshots and reloads share one AudioSource with random pitch, so a
 * reload cuts off a gunshot still playing. Footsteps rotate through a pool of sources, and their
 * volume follows the animator's move value.
 */
using UnityEngine;

public class PlayerAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] gunshots;
    [SerializeField]
    private AudioClip reload;
    [SerializeField]
    private AudioClip[] footsteps;
    [SerializeField]
    private Animator anim;

    private AudioSource source;
    [SerializeField]
    private AudioSource[] footstepSources;
    private int footstepIndex;
    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void PlayShootWeapon()
    {
        source.pitch = Random.Range(0.9f, 1.1f);
        source.clip = gunshots[Random.Range(0, gunshots.Length)];
        source.Play();
    }

    public void PlayReloadWeapon()
    {
        if(source != null)
        {
            source.pitch = Random.Range(0.9f, 1.1f);
            source.clip = reload;
            source.Play();
        }
    }

    public void PlayFootsteps()
    {
        // The index advances before playing, so with two or more sources the first footstep uses
        // source 1, and the index wraps to 0 after the last one.
        if (footstepIndex < footstepSources.Length - 1)
            footstepIndex++;
        else
            footstepIndex = 0;

        footstepSources[footstepIndex].pitch = 1;
        // move 1.0 gives volume 0.4. At move 0.6 or below the value is zero or negative.
        footstepSources[footstepIndex].volume = anim.GetFloat("move") - 0.6f;
        footstepSources[footstepIndex].clip = footsteps[Random.Range(0, footsteps.Length)];
        footstepSources[footstepIndex].Play();
    }
}
