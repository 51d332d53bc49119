/*
 * Wraps a CinemachineImpulseSource, fetched from the same object in Start, with three shakes: a
 * float strength passes straight through, an int builds a mostly downward jolt with random
 * sideways jitter scaled by the int, and a Vector3 is used as the impulse velocity.
 */
using UnityEngine;
using Cinemachine;

public class CamShake : MonoBehaviour
{
    public CinemachineImpulseSource impulseSource;

    // Start is called before the first frame update
    void Start()
    {
        impulseSource = GetComponent<CinemachineImpulseSource>();
    }

    public void GenerateImpulse(float strength)
    {
        impulseSource.GenerateImpulse(strength);
    }
    public void GenerateImpulse(int strength)
    {
        impulseSource.GenerateImpulse(new Vector3(Random.Range(-0.2f,0.2f), -0.2f, 0)*strength);
    }


    public void GenerateImpulse(Vector3 velocity)
    {
        impulseSource.GenerateImpulse(velocity);
    }
}
