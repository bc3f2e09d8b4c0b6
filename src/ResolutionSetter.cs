/*
 * Switches the screen to 1920 by 1080 full screen on start.
 */
using UnityEngine;

public class ResolutionSetter : MonoBehaviour
{
    void Start()
    {
        Screen.SetResolution(1920, 1080, true);
    }

}
