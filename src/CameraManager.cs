/*
 * Places one camera prefab instance at each room's position and rotation. Every 0.3 seconds it
 * then activates the camera nearest the Player-tagged object and exposes it as currentCamera,
 * which other scripts read for raycasting. CameraSetup must run first, because the repeating check
 * is started there.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> cameras = new List<GameObject>();
    [SerializeField] private GameObject camera_Prefab;
    [SerializeField] private GameObject boris;
    public GameObject currentCamera;

    public Camera curCamera;
    public void CameraSetup(List<GameObject> rooms)
    {
        foreach (GameObject room in rooms)
        {
            GameObject cameraNew = Instantiate(camera_Prefab, room.transform.position, room.transform.rotation);
            cameras.Add(cameraNew);
        }
        InvokeRepeating("CheckForCameraChange", 0, 0.3f);
    }

    // Switch camera every 0.3 seconds
    private void CheckForCameraChange()
    {
        // Look at all available cameras and calculate which one Boris is closest to, then switch to that camera
        GameObject closest = null;
        // Only cameras closer than 100 units can be chosen, because the distance comparison starts
        // from this cap.
        float closestDistance = 100;

        if (!boris)
        {
            boris = GameObject.FindGameObjectWithTag("Player");
        }

        foreach (GameObject camera in cameras)
        {
            // Every camera is switched off during the scan, so only the chosen one is enabled
            // again below.
            camera.SetActive(false);

            float dist = Vector3.Distance(camera.transform.position, boris.transform.position);
            if (dist < closestDistance)
            {
                closestDistance = dist;
                closest = camera;
            }
        }

        currentCamera = closest;
        currentCamera.SetActive(true);
    }
}
