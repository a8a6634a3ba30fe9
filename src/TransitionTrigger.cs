/*
 * Plays the transition animation when F10 is pressed, by setting the animator's Start trigger and
 * clearing it one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionTrigger : MonoBehaviour
{
    public Animator transition;
    void LoadTransition()
    {
        StartCoroutine(Transition());
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F10)) LoadTransition();
    }
    IEnumerator Transition()
    {
        transition.SetTrigger("Start");

        // transition wait time
        yield return new WaitForSeconds(1f);
        // Clearing a trigger that was not consumed stops it from firing later.
        transition.ResetTrigger("Start");
    }
}
