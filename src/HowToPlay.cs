/*
 * While the tutorial input is held, the tutorial image fades in and game time slows to 1%. On
 * release the image fades out and time returns to normal.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class HowToPlay : MonoBehaviour
{
    [SerializeField] private InputActionReference tutorial;
    [SerializeField] private Image tut;
    [SerializeField] private float fadeTime = 0.1f;
    bool showTutorial = false;

    private void Update()
    {
        showTutorial = tutorial.action.IsPressed();
        // The fade uses unscaled time, so it keeps its speed while the game is slowed.
        tut.color = new Color(1, 1, 1, Mathf.Lerp(tut.color.a, showTutorial ? 1 : 0, (1 / fadeTime) * Time.unscaledDeltaTime));
        Time.timeScale = showTutorial ? 0.01f : 1;
    }
}
