/*
 * Each physics step, this moves the camera part of the way toward the object tagged Player, offset
 * by locationOffset turned with the target's rotation.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{
    [SerializeField] float smoothSpeed = 0.125f;
    private Transform target;
    [SerializeField] Vector3 locationOffset;

    void Start()
    {
        target = GameObject.FindGameObjectWithTag("Player").transform;
        locationOffset = new Vector3(0, 0, -10);
    }

    void FixedUpdate()
    {
        if (target == null)
        {
            return;
        }
        Vector3 desiredPos = target.position + target.rotation * locationOffset;
        // With 0.125, each step closes an eighth of the remaining gap, so the camera eases to a
        // stop.
        Vector3 smoothed = Vector3.Lerp(transform.position, desiredPos, smoothSpeed);
        transform.position = smoothed;
    }
}
