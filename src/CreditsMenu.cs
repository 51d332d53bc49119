/*
 * Button handler that loads the scene named Title.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class CreditsMenu : MonoBehaviour
{
    public void MainMenu()
    {
        SceneManager.LoadScene("Title");
    }

}
