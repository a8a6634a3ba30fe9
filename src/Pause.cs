using UnityEngine;

/// <summary>
/// This component has empty Start and Update hooks and does nothing each frame.
/// </summary>
public class Pause : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
