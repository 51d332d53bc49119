/*
 * A UI Button that shows its dot object only while highlighted, checked each frame.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

[System.Serializable]
public class Glowscript : Button
{
    public GameObject dot;

    private void Update()
    {
        if(IsHighlighted())
        {
            dot.SetActive(true);
        }
        else
        {
            dot.SetActive(false);
        }

    }
}
