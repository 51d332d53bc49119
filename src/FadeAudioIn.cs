using UnityEngine;

/// <summary>
/// Sets the source volume from volumeCurve at elapsed time over volumeTime; the first frame keeps
/// the inspector volume.
/// </summary>
public class FadeAudioIn : MonoBehaviour
{
    [SerializeField] private AnimationCurve volumeCurve;
    [SerializeField] private float volumeTime = 1;
    private float timer;
    [SerializeField] private AudioSource source;
    // Start is called before the first frame update
    void Start()
    {
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if(timer > 0)
        {
            source.volume = volumeCurve.Evaluate(timer / volumeTime);
        }
        timer += Time.deltaTime;
    }
}
