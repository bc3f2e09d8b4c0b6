/*
 * On start, reads the level from the first ProgressTracker found and writes it into the text as
 * the final digit of a year, so level 3 shows 2023.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelIndicator : MonoBehaviour
{
    [SerializeField] private ProgressTracker progressTracker;
    [SerializeField] private int level;
    [SerializeField] private Text text;


    private void Start()
    {
        progressTracker = FindObjectOfType<ProgressTracker>();
        level = progressTracker.level;
        text.text = string.Format("Year: 202{0} \n Location: 10 Downing Street", level);
    }
}
