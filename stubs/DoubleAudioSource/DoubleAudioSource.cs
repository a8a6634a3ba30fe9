// Stand-in for the outside crossfade component that AudioManager uses, written for this project
// from its one caller: two audio sources, and a crossfade from the playing one to the idle one.
using System.Collections;
using UnityEngine;

public class DoubleAudioSource : MonoBehaviour
{
    private AudioSource first;
    private AudioSource second;
    private bool firstPlaying;

    private void Awake()
    {
        first = gameObject.AddComponent<AudioSource>();
        second = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>The source the last crossfade brought in.</summary>
    public AudioSource Current => firstPlaying ? first : second;

    /// <summary>
    /// After the delay, plays the clip on the idle source and over fadingTime raises it to maxVolume
    /// while the other falls to 0, then stops the old one.
    /// </summary>
    public void CrossFade(AudioClip clip, float maxVolume, float fadingTime, float delayBeforeCrossFade = 0)
    {
        AudioSource fadeIn = firstPlaying ? second : first;
        AudioSource fadeOut = firstPlaying ? first : second;
        firstPlaying = !firstPlaying;
        StopAllCoroutines();
        StartCoroutine(Fade(clip, fadeIn, fadeOut, maxVolume, fadingTime, delayBeforeCrossFade));
    }

    private IEnumerator Fade(AudioClip clip, AudioSource fadeIn, AudioSource fadeOut, float maxVolume, float fadingTime, float delay)
    {
        if (delay > 0)
            yield return new WaitForSeconds(delay);
        fadeIn.clip = clip;
        fadeIn.volume = 0;
        fadeIn.Play();
        float startVolume = fadeOut.volume;
        for (float t = 0; t < fadingTime; t += Time.deltaTime)
        {
            fadeIn.volume = Mathf.Lerp(0, maxVolume, t / fadingTime);
            fadeOut.volume = Mathf.Lerp(startVolume, 0, t / fadingTime);
            yield return null;
        }
        fadeIn.volume = maxVolume;
        fadeOut.volume = 0;
        fadeOut.Stop();
    }
}
