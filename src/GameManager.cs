using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [Header("Room Details")]
    public GameObject hiddenObject;
    public int hidingSpotIndex;
    public GameObject[] availableRooms;
    public GameObject[] selectedRoomFurni;
    public GameObject selectedRoom;

    [Header("Level Details")]
    public int currentLevel;
    [SerializeField] private GameObject progressTracker_Prefab;
    [SerializeField] private ProgressTracker progressTracker;

    [Header("Interface")]
    public GameObject panel;
    public GameObject winPanel;
    [SerializeField] private bool skipTutorial;
    [SerializeField] private float fadeSpeed = 3f;
    public Texture2D cursor;
    public Text text;

    [Header("Camera")]
    private CameraManager cameraManager;
    private Camera cameraCurrent;
    
    private void Start()
    {
        ConfigureProgress();
        LevelSetUp(currentLevel);
        // The hiding spot is chosen after one second so the rooms, spawned in RoomManager.Start,
        // already exist.
        Invoke("SelectHidingSpot", 1);
        cameraManager = FindObjectOfType<CameraManager>();
    }

    private void Update()
    {
        Tutorial();
        Interaction();
    }

    private void Tutorial()
    {
        // The first left click dismisses the tutorial, and from then on the panel fades a little
        // each frame.
        if (Input.GetMouseButtonDown(0) && !skipTutorial)
        {
            skipTutorial = true;
        }

        if (skipTutorial == true)
        {
            Panel();
        }
    }

    private void Panel()
    {
        //gets current alpha of the image
        float alpha = panel.GetComponent<Image>().color.a;

        //reduce the value of alpha slowly based on the time
        //the image is no bigger present on the screen
        alpha = alpha - (fadeSpeed * Time.deltaTime);

        //now assign this alpha value to the image property
        //fade the image
        panel.GetComponent<Image>().color = new Color(255/255f, 255/255f, 255/255f, alpha);
        // Alpha keeps dropping below zero every frame after the fade; Color passes it through as
        // is.
        text.color = new Color(0/255f, 0/255f, 0/255f, alpha);
    }

    private void Interaction()
    {
        // Runs every frame, so it waits until CameraManager has picked a current camera.
        if (cameraManager.currentCamera == null) { return; }
        if (Physics.Raycast((cameraManager.currentCamera.transform.GetChild(0).transform.GetChild(0).GetComponent<Camera>()).ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            Debug.Log(hit.collider.tag);
            if (hit.collider.CompareTag("Interactive"))
            {
                // The custom cursor shows only over Interactive objects; anything else resets it
                // to the default.
                Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
        }
    }

    public float timer = 20f;

    public float TimerDecrease(int levelDifferentiator)
    {
        // At level 1 the 20-second timer runs out in 20 seconds, and at level 2 in 10. At level 0
        // it never decreases.
        timer -= levelDifferentiator * Time.deltaTime;
        return timer;
    }

    private void ConfigureProgress()
    {
        // Reuses the tracker that survived the last reload, so the level is not reset.
        if (GameObject.Find("ProgressTracker"))
        {
            progressTracker = GameObject.Find("ProgressTracker").GetComponent<ProgressTracker>();
        }

        if (progressTracker == null)
        {
            progressTracker = Instantiate(progressTracker_Prefab).GetComponent<ProgressTracker>();
            // The new tracker is renamed so that GameObject.Find locates it after the next reload.
            progressTracker.name = "ProgressTracker";
            progressTracker.Load();
        }

        currentLevel = progressTracker.LevelCheck();
    }

    private void SelectHidingSpot()
    {
        // Find all rooms
        availableRooms = GameObject.FindGameObjectsWithTag("Room");

        // randomise first

        hidingSpotIndex = Random.Range(0, availableRooms.Length);

        // set the chosen room

        selectedRoom = availableRooms[hidingSpotIndex];

        // access the furniture script and get all the furniture in that room

        selectedRoomFurni = selectedRoom.GetComponentInChildren<Furniture>().roomFurni;

        // choose a random piece of furniture to hide the object in

        // set index for the chosen furniture piece in the room
        int random = Random.Range(0, selectedRoomFurni.Length);

        // instantiate the object on top of the hiding spot furniture
        Instantiate(hiddenObject, selectedRoomFurni[random].transform.position, Quaternion.identity);
    }

    public void WinCondition()
    {
        levelTracker(true);
    }

    public void LoseCondition()
    {
        levelTracker(false);
    }

    private void LevelSetUp(int levelNumber)
    {
        
    }

    private void levelTracker(bool win)
    {
       

        if (win == true)
        {
            winPanel.SetActive(true);
            // The tracker keeps and saves the level, so the next scene reads it.
            progressTracker.LevelUp();
        } else if (win == false)
        {
            progressTracker.level = 0;
            progressTracker.Save();
        }
        // The result is shown for five seconds before the scene reloads.
        Invoke("ReloadScene", 5);

    }

    private void ReloadScene()
    {
        SceneManager.LoadScene("GameScene");
    }
}
