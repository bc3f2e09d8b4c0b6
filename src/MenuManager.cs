/*
 * Handles menu buttons: loading a scene by name, quitting, or playing a cheering clip through an
 * AudioSource added in Start, so Cheer needs Start to have run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [SerializeField] private AudioClip cheeringSound;
    private AudioSource cheeringSource;

    private void Start()
    {
        cheeringSource = gameObject.AddComponent<AudioSource>();
        cheeringSource.clip = cheeringSound;
        cheeringSource.loop = false;
        cheeringSource.volume = 0.8f;
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Cheer()
    {
        Debug.Log("Cheer");
        cheeringSource.PlayOneShot(cheeringSound);
    }
}
