/*
 * Plays a slideshow cutscene before loading the main scene. StartCutscene hides the menu canvas
 * and starts PlayCutscene, which fades each sprite in, holds it for its displayTime and fades it
 * out; with no images it loads the scene at once. Update turns the skip key into a flag that
 * PlayCutscene and FadeImage check each frame, so every remaining wait ends early and the scene
 * loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class CutsceneManager : MonoBehaviour
{
    [Header("Cutscene Settings")]
    [SerializeField] private List<CutsceneImage> cutsceneImages = new List<CutsceneImage>();
    [SerializeField] private string mainSceneName = "MainScene";
    [SerializeField] private KeyCode skipKey = KeyCode.LeftShift;
    [SerializeField] private float fadeTime = 0.5f;
    
    [Header("References")]
    [SerializeField] private SpriteRenderer imageDisplay;

    private bool isSkipping = false;
    private bool cutsceneRunning = false;

    private void Start()
    {
        if (imageDisplay == null)
        {
            Debug.LogError("ImageDisplay is not assigned in the CutsceneManager!");
            return;
        }
    }

    private void Update()
    {
        if (cutsceneRunning && Input.GetKeyDown(skipKey))
        {
            isSkipping = true;
        }
    }

    public void StartCutscene()
    {
        if (cutsceneImages.Count > 0)
        {
            // GameObject.Find returns only active objects, so the menu canvas must be active and
            // carry exactly this name.
            GameObject.Find("Canvas Menu").SetActive(false);
            cutsceneRunning = true;
            StartCoroutine(PlayCutscene());
        }
        else
        {
            Debug.LogWarning("No cutscene images assigned. Skipping directly to main scene.");
            LoadMainScene();
        }
    }

    private IEnumerator PlayCutscene()
    {
        Color imageColor = imageDisplay.color;
        imageDisplay.color = new Color(imageColor.r, imageColor.g, imageColor.b, 0f);
        
        // A skip stops the loop before the next image; the fade and hold waits also end early
        // because they check the same flag.
        for (int i = 0; i < cutsceneImages.Count; i++)
        {
            if (isSkipping)
            {
                break;
            }
            
            CutsceneImage currentImage = cutsceneImages[i];
            imageDisplay.sprite = currentImage.image;
            
            yield return FadeImage(0f, 1f, fadeTime);
            
            float timer = 0f;
            while (timer < currentImage.displayTime && !isSkipping)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            
            // The last image is not faded out here because the fade after the loop does it.
            if (i < cutsceneImages.Count - 1 && !isSkipping)
            {
                yield return FadeImage(1f, 0f, fadeTime);
            }
        }
        
        // After a skip, FadeImage skips its loop and sets alpha straight to 0.
        yield return FadeImage(1f, 0f, fadeTime);
        
        cutsceneRunning = false;
        LoadMainScene();
    }

    private IEnumerator FadeImage(float startAlpha, float targetAlpha, float duration)
    {
        float timer = 0f;
        Color color = imageDisplay.color;
        
        while (timer < duration && !isSkipping)
        {
            timer += Time.deltaTime;
            // timer / duration runs from 0 toward 1, e.g. fadeTime 0.5 at timer 0.25 gives an
            // alpha halfway between the two ends.
            float newAlpha = Mathf.Lerp(startAlpha, targetAlpha, timer / duration);
            imageDisplay.color = new Color(color.r, color.g, color.b, newAlpha);
            yield return null;
        }
        
        // The final assignment lands exactly on the target, since the last step's timer can
        // overshoot or a skip can cut the loop short.
        imageDisplay.color = new Color(color.r, color.g, color.b, targetAlpha);
    }

    private void LoadMainScene()
    {
        SceneManager.LoadScene(mainSceneName);
    }
    
    [System.Serializable]
    public class CutsceneImage
    {
        public Sprite image;
        public float displayTime = 3f;
    }
}
