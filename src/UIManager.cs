/*
 * Shows the level text for five seconds after start and toggles pause with Escape. Pausing shows
 * the panel and sets Time.timeScale to 0; resuming restores 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [SerializeField] private Text levelText;
    [SerializeField] private GameObject pausePanel;
    private bool paused;

    // Start is called before the first frame update
    private void Start()
    {
        levelText.gameObject.SetActive(true);
        StartCoroutine(DisableText());

        paused = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!paused)
            {
                GamePause();
            }
            else
            {
                Resume();
            }
        }
    }

    private IEnumerator DisableText()
    {
        // WaitForSeconds uses scaled time, so the five seconds stop counting while the game is
        // paused.
        yield return new WaitForSeconds(5);

        levelText.gameObject.SetActive(false);
    }

    public void GamePause()
    {
        pausePanel.gameObject.SetActive(true);
        Time.timeScale = 0;
        paused = true;
    }

    public void Resume()
    {
        Time.timeScale = 1;
        pausePanel.gameObject.SetActive(false);
        paused = false;
    }

    public void QuitToMenu()
    {
        // The time scale is reset before leaving because it is global and persists across scene
        // loads, so the menu would otherwise stay frozen.
        Time.timeScale = 1;
        SceneManager.LoadScene("Menu");
    }
}
