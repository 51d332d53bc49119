using UnityEngine;

/// <summary>
/// One chip of a HealthUIManager stack: falls from where it spawned to lowestPos and lands with a chip
/// sound. Ammo chips also show their bullet's model and an outline in its colour.
/// </summary>
public class PokerchipUI : MonoBehaviour
{
    public Vector3 lowestPos;
    public float pitchShift;
    public GameObject modelToSpawn;
    public bool hasOutline;
    public float outlineHeight;
    public Color outlineColor;

    [SerializeField] private float fallSpeed = 10f;
    [SerializeField] private MeshRenderer outline;
    private HealthUIAudio chipAudio;
    private bool landed;

    private void Start()
    {
        // The stack that made this chip has listed it by now; its HealthUIAudio plays the landing.
        foreach (var stack in FindObjectsOfType<HealthUIManager>())
        {
            if (stack.chips.Contains(this))
                chipAudio = stack.GetComponent<HealthUIAudio>();
        }

        if (modelToSpawn != null)
            Instantiate(modelToSpawn, transform.position, transform.rotation, transform);

        outline.enabled = hasOutline;
        if (hasOutline)
        {
            outline.material.SetColor("_OutlineColor", outlineColor);
            outline.material.SetFloat("_OutlineHeight", outlineHeight);
        }
    }

    private void Update()
    {
        // lowestPos is lowered when a chip below goes, so the chip settles a step down.
        transform.position = Vector3.MoveTowards(transform.position, lowestPos, fallSpeed * Time.deltaTime);

        if (!landed && transform.position == lowestPos)
        {
            landed = true;
            if (chipAudio != null)
                chipAudio.PlayFallingChips(pitchShift);
        }
    }
}
