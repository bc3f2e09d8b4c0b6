using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class RoomManager : MonoBehaviour
{
    [Header("Rooms")]
    [SerializeField]  private List<GameObject> roomList = new List<GameObject>();
    [SerializeField] private GameObject kitchen;


    private int maxRooms;
    public List<GameObject> spawnedRooms;
    public List<Transform> spawns = new List<Transform>();

    private bool hasChecked;

    [Header("Player")]
    [SerializeField] private GameObject playerPrefab;
    private GameObject player;

    private void Start()
    {
        RoomSetup();
        PlayerSetup();
    }


    
    private void RoomSetup()
    {
        maxRooms = roomList.Count;
        
        // Makes roomList.Count + 1 rooms: the kitchen plus one of each prefab, each removed from
        // the list after use.
        for (int i = 0; i < maxRooms + 1; i++)
        {
            SpawnRoom();
        }
        CheckRooms();
        // Cameras are created only after the overlap check, and only for the rooms that exist at
        // that point.
        FindObjectOfType<CameraManager>().CameraSetup(spawnedRooms);
    }

    private void PlayerSetup()
    {
        // The player starts in the kitchen, then is unparented so it moves freely.
        player = Instantiate(playerPrefab, spawnedRooms[0].transform);
        player.transform.parent = null;
    }

    private void SpawnRoom()
    {
        GameObject room;
        GameObject room_Prefab;
        // if this is the first room spawned, use the kitchen
        if (spawnedRooms.Count == 0)
        {
            room_Prefab = kitchen;
            room = Instantiate(room_Prefab);
            spawnedRooms.Add(room);

            spawns.AddRange(room.GetComponent<Room>().availableSpawns);

            UltimateCheck();
        }
        else
        {
            //decides which spawn we want to use
            Transform spawn = spawns[Random.Range(0, spawns.Count)];

            //deactivate the spawn object
            spawn.gameObject.SetActive(false);

            //remove the spawn option
            spawns.Remove(spawn);

            //decides which room we want to spawn
            room_Prefab = roomList[Random.Range(0, roomList.Count)];

            //spawns room in selected spawn
            room = Instantiate(room_Prefab, spawn);

            //removes the parent from the room so we can store it for past rooms we want to check
            room.transform.parent = null;

            spawnedRooms.Add(room);

            // The manager must be set before CheckSpawns, because that method reads
            // manager.spawnedRooms.
            room.GetComponent<Room>().manager = this;

            // Open spawns that now sit on a room are pruned before the new room's own spawns are
            // added.
            UltimateCheck();

            // Adds all available doors to the spawn options
            spawns.AddRange(room.GetComponent<Room>().availableSpawns);

            room.GetComponent<Room>().CheckSpawns();

            //removes this room as an option
            roomList.Remove(room_Prefab);
        }
    }

    private void UltimateCheck()
    {
        Debug.Log("Ultimate Check");

        List<Transform> to_Remove = new List<Transform>();

        foreach (Transform spawn in spawns)
        {
            foreach (GameObject room in spawnedRooms)
            {
                if (Vector3.Distance(spawn.position, room.transform.position) < 0.5f)
                {
                    spawn.gameObject.SetActive(false);
                    // Spawns are collected and removed afterwards, because removing inside the
                    // foreach would break the enumeration.
                    to_Remove.Add(spawn);
                }
            }
        }

        foreach (Transform spawn in to_Remove)
        {
            spawns.Remove(spawn);
        }
    }

    private void CheckRooms()
    {
        foreach (GameObject roomOne in spawnedRooms)
        {
            foreach (GameObject roomTwo in spawnedRooms)
            {
                if (roomTwo != roomOne)
                {
                    if (roomTwo.transform.position == roomOne.transform.position)
                    {
                        Debug.Log("YO, SHIT IS FUCKED.");
                        // Two rooms at exactly the same position cause the whole level to be
                        // rebuilt by reloading the scene.
                        SceneManager.LoadScene("GameScene");
                    }
                }
            }
        }
    }
}
