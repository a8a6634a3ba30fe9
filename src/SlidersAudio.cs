/*
 * Copies each slider's value unchanged into an exposed AudioMixer parameter, so each slider's
 * range must match the units that parameter expects. Each method reads its own slider at the
 * moment it is called.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SlidersAudio : MonoBehaviour
{
    public Slider MasterVol;
    public Slider MusicVol;
    public Slider SfxVol;

    public AudioMixer MainAudioMixer;

    public void ChangeMasterVolume()
    {
        MainAudioMixer.SetFloat("ExpMaster", MasterVol.value);
    }

    public void ChangeMusicVolume()
    {
        MainAudioMixer.SetFloat("ExpMusic", MusicVol.value);
    }

    public void ChangeSfxVolume()
    {
        MainAudioMixer.SetFloat("ExpSFX", SfxVol.value);
    }
}
