/*
 * Floating damage number that drifts sideways at a random XZ speed while gravity builds its
 * vertical velocity. Each frame it faces away from the main camera. It fades out during the last
 * dissapearTime seconds of lifeTime and is destroyed when lifeTime runs out.
 */
using UnityEngine;
using TMPro;

public class HitText : MonoBehaviour
{
    [SerializeField]
    private TextMeshPro worldText;
    public int number;
    public float lifeTime;
    [SerializeField]
    private Vector2 XZRandom;
    [SerializeField]
    private float gravity;
    [SerializeField]
    private float dissapearTime;
    private Vector3 velo;

    private Transform cam;
    private void Start()
    {
        velo = new Vector3(Random.Range(-XZRandom.x, XZRandom.x), 0, Random.Range(-XZRandom.y, XZRandom.y));
        worldText.text = number.ToString();
        cam = Camera.main.transform;
    }

    private void Update()
    {
        velo += Vector3.up * gravity * Time.deltaTime;
        transform.position += velo * Time.deltaTime;
        // Destroy is deferred to the end of the frame, so the rest of this Update still runs.
        if (lifeTime <= 0)
            Destroy(gameObject);

        if (lifeTime <= dissapearTime)
            worldText.alpha = Mathf.Abs(lifeTime / dissapearTime);

        // Forward points from the camera to the text, which keeps the TextMeshPro face readable.
        transform.rotation = Quaternion.LookRotation(-(cam.position - transform.position),Vector3.up);
        lifeTime -= Time.deltaTime;
    }
}
