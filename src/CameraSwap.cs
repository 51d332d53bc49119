/*
 * Switches Cinemachine virtual cameras around RouletteTable spins. StartSpin moves from the player
 * camera to the roulette camera through a transition camera, and EndSpin switches straight back.
 * The handlers are subscribed only while this component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class CameraSwap : MonoBehaviour
{
    [SerializeField] private CinemachineVirtualCamera playerCam;
    [SerializeField] private CinemachineVirtualCamera rouletteCam;
    [SerializeField] private CinemachineVirtualCamera transCam;
    [SerializeField] private CinemachineVirtualCamera activeCam;

    private void OnEnable()
    {
        RouletteTable.StartSpin += OnStartSpin;
        RouletteTable.EndSpin += SwapCamToPlayer;
    }

    private void OnDisable()
    {
        RouletteTable.StartSpin -= OnStartSpin;
        RouletteTable.EndSpin -= SwapCamToPlayer;
    }

    private void OnStartSpin(float _) => SwapCamToRoulette();

    public void SwapCamToRoulette()
    {
        StartCoroutine(RouletteCamTransition());
    }

    IEnumerator RouletteCamTransition()
    {
        transCam.enabled = true;
        playerCam.enabled = false;
        // The transition camera stays enabled for 0.1 s of scaled time before the roulette camera
        // takes over.
        yield return new WaitForSeconds(0.1f);
        rouletteCam.enabled = true;
        transCam.enabled = false;
        activeCam = rouletteCam;
    }
    public void SwapCamToPlayer()
    {
        playerCam.enabled = true;
        rouletteCam.enabled = false;
        activeCam = playerCam;
    }
}
