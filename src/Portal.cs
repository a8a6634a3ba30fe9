/*
 * While the player stands inside this trigger, pressing T makes the room generator reset
 * everything.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using static RoomGenerator;

public class Portal : MonoBehaviour
{
    private bool isInside;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isInside = true;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            isInside = false;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.T) && isInside)
        {
            // Clearing the flag first prevents a second reset before any exit event arrives.
            isInside = false;
            RoomGenerator.Instance.ResetAll();
        }
    }
}
