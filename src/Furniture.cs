using UnityEngine;

public class Furniture : MonoBehaviour
{
    /// <summary>
    /// Lists the hiding spots in this room; GameManager picks one of them at random.
    /// </summary>
    public GameObject[] roomFurni;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
