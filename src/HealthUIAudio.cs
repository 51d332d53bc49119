/*
 * Plays falling-chip landing sounds, each after a random 0.05 to 0.15 second delay. It cycles
 * round-robin through every AudioSource on the object, so overlapping chips play on separate
 * sources. Start replaces the serialized sources with the ones found on this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthUIAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] landingClips;
    [SerializeField]
    private AudioSource[] audioSources;
    private int audioIndex;

    void Start()
    {
        audioSources = GetComponents<AudioSource>();
        audioIndex = 0;
    }

    public void PlayFallingChips(float pitchShift)
    {
        StartCoroutine(PlayFallingChip(pitchShift));
    }

    private IEnumerator PlayFallingChip(float pitchShift)
    {
        yield return new WaitForSeconds(Random.Range(0.05f, 0.15f));
        audioSources[audioIndex].volume = 1;
        // Random pitch between 0.8 and 1.2, shifted by the caller's pitchShift.
        audioSources[audioIndex].pitch = Random.Range(0.8f, 1.2f) + pitchShift;
        audioSources[audioIndex].clip = landingClips[Random.Range(0,landingClips.Length)];
        audioSources[audioIndex].Play();
        audioIndex++;
        if (audioIndex >= audioSources.Length)
            audioIndex = 0;
    }
}
