/*
 * Each frame moves this object's parent, not the object itself, to the cursor's world position,
 * flattened to z = 0, through the camera named Main Camera.
 */
using UnityEngine;

public class FlashLight : MonoBehaviour
{
    private void Update()
    {
        JumpToMousePostion();
    }

    private void JumpToMousePostion()
    {
        Vector3 mousePos = Input.mousePosition;
        Vector3 worldPos = GameObject.Find("Main Camera").GetComponent<Camera>().ScreenToWorldPoint(mousePos);
        worldPos.z = 0;
        transform.parent.position = worldPos;
    }
}
