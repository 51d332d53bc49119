using UnityEngine;
using TMPro;

public class ReadHP : MonoBehaviour
{
    [SerializeField] private HealthScript read;
    [SerializeField] private TextMeshProUGUI text;

    // Update is called once per frame
    void Update()
    {
        // Shows health times 1000 with a dollar sign, so 5 health reads 5000$.
        text.text =(read.Health * 1000).ToString() + "$";
    }
}
