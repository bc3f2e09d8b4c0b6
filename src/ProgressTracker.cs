/*
 * Holds the level number, keeps its object across scene loads, and stores the level in PlayerPrefs
 * under "level"; Load gives 0 when nothing was saved.
 */
using UnityEngine;

public class ProgressTracker : MonoBehaviour
{
    public int level;

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void LevelUp()
    {
        level++;
        Save();
    }

    public int LevelCheck()
    {
        return level;
    }

    public void Save()
    {
        PlayerPrefs.SetInt("level", level);
    }

    public void Load()
    {
        level = PlayerPrefs.GetInt("level");
    }

}
