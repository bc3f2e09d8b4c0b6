/*
 * Holds a door GameObject reference set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class RoomSpawn : MonoBehaviour
{
    public GameObject door;

}
