/*
 * Turns this object about its local up axis while the right mouse button is held and locked is
 * false, by an angle taken from horizontal mouse movement times rotateSpeed.
 */
using UnityEngine;

public class CameraRotater : MonoBehaviour
{
    [SerializeField] private float rotateSpeed = 40;
    public bool locked;

    private float rotationX;

    private void Update()
    {
        Rotate();
    }

    private void Rotate()
    {
        if(!Input.GetMouseButton(1) || locked) { return; }
        rotationX = Input.GetAxis("Mouse X") * -rotateSpeed * Mathf.Deg2Rad;
        transform.Rotate(Vector3.up, rotationX);
    }
}
