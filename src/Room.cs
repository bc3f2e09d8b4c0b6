/*
 * A component on each room that drops its own spawn points already sitting on a spawned room.
 * While the player is inside the room, it moves one scene camera to whichever of the room's camera
 * positions is farthest from the player. This repeats every 0.3 seconds until BorisIsGone cancels
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    [Header("LevelBuilder")]
    public GameObject[] doors;
    public RoomManager manager;

    [Header("Cameras")]
    [SerializeField] private Camera camera;
    [SerializeField] private Transform[] cameraPositions;
    [SerializeField] private GameObject boris;
    private List<GameObject> rooms = new List<GameObject>();

    public List<Transform> availableSpawns = new List<Transform>();

    public void CheckSpawns()
    {
        rooms.Clear();
        rooms.AddRange(manager.spawnedRooms);
        foreach (Transform spawn in availableSpawns)
        {
            foreach (GameObject room in rooms)
            {
                // A spawn within 0.5 units of any room origin counts as occupied, so it is removed
                // from the manager's shared spawn list and hidden.
                if (Vector3.Distance(spawn.position, room.transform.position) < 0.5f)
                {
                    Debug.Log("Aha!");
                    manager.spawns.Remove(spawn);
                    spawn.gameObject.SetActive(false);
                }
            }
        }
    }

    public void BorisIsHere()
    {
        if (boris == null)
        {
            boris = GameObject.FindGameObjectWithTag("Player");
        }
        // ChooseCamera also runs at once, so the view changes on entry without waiting 0.3 seconds
        // for the first repeat.
        InvokeRepeating("ChooseCamera", 0.3f, 0.3f);
        ChooseCamera();
    }

    public void BorisIsGone()
    {
        CancelInvoke("ChooseCamera");
    }

    private void ChooseCamera()
    {
        if(camera == null)
        {
            // Falls back to the main camera when none is assigned.
            camera = Camera.main;
        }

        float distance = 0;
        Transform farthest = null;
        foreach (Transform cameraPos in cameraPositions)
        {
            float dist = Vector3.Distance(cameraPos.position, boris.transform.position);
            // This picks the position farthest from the player, so the camera views from the far
            // side; with no positions, farthest stays null and the next line throws.
            if (dist > distance)
            {
                distance = dist;
                farthest = cameraPos;
            }
            
        }
        camera.transform.position = farthest.transform.position;
        camera.transform.rotation = farthest.transform.rotation;
    }
}
