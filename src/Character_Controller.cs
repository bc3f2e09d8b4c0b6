/*
 * Moves the player toward a clicked floor point. A marker is spawned at start, left-click raycasts
 * through the current camera move the marker, and each frame the character turns toward it and
 * walks forward. Touching an Item trigger sets gotItem, which drains the GameManager timer by
 * currentLevel per second. Reaching a Microwave trigger with the item then wins if time remains
 * and loses otherwise. Footstep clips play at most once per five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Character_Controller : MonoBehaviour
{
    [SerializeField] private float speed = 5;
    [SerializeField] private float turnSpeed = 4;
    [SerializeField] private float stopDistance = 0.5f;
    
    [SerializeField] private Transform inputPrefab;
    private Transform input;

    [SerializeField] private SoundManager soundManager;
    public bool canPlaySound;

    private CameraManager cameraManager;

    public bool gotItem = false;
    private bool follow;

    public GameObject item;
    private GameManager gameManager;

    public Transform start;
    private Vector3 secondCamera;
    [SerializeField] private Animator animator;

    private void Start()
    {
        Setup();
        StartCoroutine("FindItem");

        

        StartCoroutine("FindItem");
    }

    private void Setup()
    {
        // The marker starts on the character, so ShouldMove returns false until the first click.
        input = Instantiate(inputPrefab, transform.position, transform.rotation);
        cameraManager = FindObjectOfType<CameraManager>();
        gameManager = FindObjectOfType<GameManager>();
        soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        canPlaySound = true;
    }

    private void Update()
    {
        Interaction();
        if (follow == true)
        {
            // While following, the item is put one unit up and one unit along x from the
            // character, overwriting its position every frame.
            item.gameObject.transform.position = new Vector3(gameObject.transform.position.x + 1, gameObject.transform.position.y + 1, gameObject.transform.position.z);
        }
        if (gotItem == true)
        {
            gameManager.TimerDecrease(gameManager.currentLevel);
        }
        Move();
        Rotate();
    }

    private void Interaction()
    {
        if (cameraManager.currentCamera != null)
        {
            // The Camera used for the ray is read from the first child of the first child of the
            // current camera object.
            Ray ray = (cameraManager.currentCamera.transform.GetChild(0).transform.GetChild(0).GetComponent<Camera>()).ScreenPointToRay(Input.mousePosition);

            if (Input.GetMouseButton(0) && Physics.Raycast(ray, out RaycastHit hit, Mathf.Infinity))
            {
                if (hit.collider.CompareTag("Floor"))
                {
                    if (canPlaySound == true)
                    {
                        // The flag is cleared before playing and only restored by SoundDelay, so
                        // holding the button plays one clip per five seconds instead of one per
                        // frame.
                        canPlaySound = false;
                        soundManager.PlayRandomClip();
                        StartCoroutine(SoundDelay());
                    }
                    input.position = hit.point;
                    Debug.Log(hit.collider.name);
                }
            }
            if (Input.GetMouseButton(0) && Physics.Raycast(ray, out RaycastHit hit2, Mathf.Infinity))
            {
                if (hit2.collider.CompareTag("Item"))
                {
                    if (gotItem == true)
                    {
                        // follow only starts once the trigger has set gotItem, so clicking an item
                        // before touching it does nothing.
                        follow = true;
                    }
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Interactive"))
        {
            other.gameObject.GetComponent<Animator>().SetTrigger("Touched");
        }
        if (other.gameObject.CompareTag("Item"))
        {
            gotItem = true;
        }
        if (other.gameObject.CompareTag("Microwave") && gotItem == true)
        {
            // For example, at level 2 the default 20-second timer runs out 10 seconds after
            // pickup; the else branch covers zero and negative values.
            if (gameManager.timer > 0)
            {
                gameManager.WinCondition();
                Debug.Log("win");
            }
            else if (gameManager.timer <= 0)
            {
                gameManager.LoseCondition();
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("col");
    }
    private void Move()
    {
        // If you need to move
        if (ShouldMove())
        {
            // Move in the direction the player is currently facing
            animator.SetBool("Walking", true);
            // Movement is always along the current facing and Rotate steers it, so the path curves
            // toward the marker.
            transform.position += transform.forward * speed * Time.deltaTime;
        }
        else
        {
            animator.SetBool("Walking", false);
        }
    }

    // Used to rotate the player around
    private void Rotate()
    {
        // Player will look at the input
        Vector3 targetDirection = input.position - transform.position;

        // Player will rotate towards the input location
        // forward means the direction they are facing
        Vector3 newDirection = Vector3.RotateTowards(transform.forward, targetDirection, turnSpeed * Time.deltaTime, 0.0f);

        // Sets the character rotation to the newDirection
        transform.rotation = Quaternion.LookRotation(newDirection);
    }

    private bool ShouldMove()
    {
        // If the player is close to the input location
        if (Vector3.Distance(transform.position, input.position) < stopDistance)
        {
            return false;
        }
        return true;
    }

    private IEnumerator SoundDelay()
    {
        yield return new WaitForSeconds(5);

        canPlaySound = true;
    }

    private IEnumerator FindItem()
    {
        yield return new WaitForSeconds(1);

        // The item is looked up by tag after one second and stays null if nothing tagged Item
        // exists at that moment.
        item = GameObject.FindGameObjectWithTag("Item");
    }
}
