/*
 * Plays background music and sound effects through two AudioSources, with both volumes loaded from
 * and saved to PlayerPrefs. Start reads the stored volumes, applies them, then crossfades into a
 * track for the scene through the DoubleAudioSource on the same object. Ability logic finds this
 * component by the "Audio" tag and passes clips from its public fields to PlaySFX.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    private DoubleAudioSource audioCross;

    [Header("Audio Sorce")]
    [SerializeField] AudioSource background;
    [SerializeField] AudioSource sfx;


    [Header("Audio Clips")]

    public AudioClip mainMenuSound;
    public AudioClip levelSound;
    public AudioClip levelSoundIntense;
    public AudioClip bossLevelSound;
    public AudioClip artefactPickUpSound;
    public AudioClip playerLevelUpSound;
    public AudioClip loadSound;
    public AudioClip playerHittedSound;
    public AudioClip gameOverSound;
    public AudioClip enemyAttack;
    public AudioClip bossAttack;
    public AudioClip bossDed;

    [Header("Skill Audio Clip")]

    public AudioClip rageActivationSound;
    public AudioClip pewPewSound;
    public AudioClip forceFieldActivationSound;
    public AudioClip shockwaveSound;
    public AudioClip thunderSound;
    public AudioClip plungeSaberSound;
    public AudioClip plungeLongSwordSound;

    private float volumeMusic;
    private float volumeSfx;

    private const string MUSIC_VOLUME_KEY = "VolumeMusic";
    private const string SFX_VOLUME_KEY = "VolumeSFX";

    // Start is called before the first frame update
    public void Start()
    {
        // Each volume defaults to 1.0 when no value has been saved under its key.
        volumeMusic = PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1.0f); ;
        volumeSfx = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1.0f);

        // audioCross has to be set here, before BackgroundMusic runs below or BossRoom is called.
        audioCross = gameObject.GetComponent<DoubleAudioSource>();

        background.volume = volumeMusic;
        sfx.volume = volumeSfx;
 
        BackgroundMusic();
    }


    public void ChangeMusicVolume(float val)
    {
        volumeMusic = val;
        background.volume = volumeMusic;

        // Save writes at once, so the setting persists even if the game does not quit normally.
        PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, volumeMusic); // Save the music volume
        PlayerPrefs.Save();
    }


    public void ChangeSFXVolume(float val)
    {
        volumeSfx = val;
        sfx.volume = volumeSfx;

        PlayerPrefs.SetFloat(SFX_VOLUME_KEY, volumeSfx); // Save the SFX volume
        PlayerPrefs.Save();
    }

    public void BossRoom()
    {
        audioCross.CrossFade(bossLevelSound, volumeMusic, 1, 0);
    }

    public void BackgroundMusic()
    {

        // The int overload excludes its maximum, so rand is 0 or 1 and each level track has an
        // even chance. A 0 picks the intense track.
        int rand = Random.Range(0, 2);
        AudioClip back;

        if (SceneManager.GetActiveScene().name == "MainMenuScene")
        {
            back = mainMenuSound;
        }
        else
        {
            if (rand != 0)
            {
                back = levelSound;
            }

            else
            {
                back = levelSoundIntense;
            }
        }

        audioCross.CrossFade(back, volumeMusic, 1, 2);
    }

    public void PlaySFX(AudioClip audio)
    {
        // PlayOneShot lets several effects overlap on the one source, each scaled by sfx.volume.
        sfx.PlayOneShot(audio);
    }
}
