/*
 * Turns this object each frame to face the mouse in world space. Subtracting 90 degrees makes the
 * object's local up axis, not its right axis, point at the cursor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Rotations : MonoBehaviour
{
    void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();

        Vector3 mouseWorldPos = cam.ScreenToWorldPoint(mousePos);

        mouseWorldPos.z = 0;

        Vector3 direction = mouseWorldPos - transform.position;

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        transform.rotation = Quaternion.Euler(0f, 0f, angle - 90);
    }
}
