/*
 * Turns the object toward a random direction, picking a new point inside the unit sphere every
 * randomSpeed seconds. Each frame it slerps a fraction deltaTime / rotationSpeed of the remaining
 * way, so a larger rotationSpeed turns more slowly.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    [SerializeField] private float rotationSpeed;
    [SerializeField] private float randomSpeed;

    private float randomTimer;
    private Vector3 randomDirection;

    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(randomDirection, Vector3.up), (1 / rotationSpeed) * Time.deltaTime);
        if (randomTimer <= 0)
        {
            randomDirection = Random.insideUnitSphere;
            randomTimer = randomSpeed;
        }
        randomTimer -= Time.deltaTime;
    }
}
