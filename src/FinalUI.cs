/*
 * Final screen whose two buttons are wired in Awake: restart reloads the active scene by name and
 * exit quits the application, while Show only activates the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FinalUI : MonoBehaviour
{
    public Button restartButton;
    public Button exitButton;
    public GameObject panel;

    public static FinalUI instance;

    private void Awake()
    {
        instance = this;

        restartButton.onClick.AddListener(Restart);
        exitButton.onClick.AddListener(Exit);
    }

    private void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void Exit()
    {
        Application.Quit();
    }

    public void Show()
    {
        panel.SetActive(true);
    }
}
