using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PlayGameLoadsDungeonThroughOneLoadingFrameAndBack()
    {
        using Play play = new Play();
        play.Do("button Canvas Menu SetFullscreen false");
        Assert.False(Screen.fullScreen);
        play.Do("button Canvas Menu PlayGame");
        Assert.Equal("LoadingScene", Engine.ActiveScene);
        play.Do("frames 1");
        Assert.Equal("DungeonScene", Engine.ActiveScene);
        Assert.NotNull(Play.Find("Player"));
        play.Do("press Escape", "button PauseMenu ReturnToMenu", "frames 1");
        Assert.Equal("MainMenuScene", Engine.ActiveScene);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Play.Find("Player"));
        Assert.True(play.Host.Execute("frames 1"));
        Assert.False(play.Host.Execute("button Canvas Menu QuitGame"));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void CutsceneFadesEachImageThenLoadsDungeon()
    {
        using Play play = new Play();
        SpriteRenderer display = Play.Get<SpriteRenderer>("CutsceneManager");
        play.Do("button CutsceneManager StartCutscene");
        Assert.Null(Play.Find("Canvas Menu"));
        Assert.Equal("Cutscene1", display.sprite.name);
        play.Do("frames 12");
        Assert.InRange(display.color.a, 0.4f, 0.6f);
        play.Do("frames 100");
        Assert.Equal(1f, display.color.a);
        play.Do("frames 40");
        Assert.Equal("Cutscene2", display.sprite.name);
        play.Do("frames 90");
        Assert.Equal("MainMenuScene", Engine.ActiveScene);
        play.Do("frames 40");
        Assert.Equal("DungeonScene", Engine.ActiveScene);
    }

    [Fact]
    public void LeftShiftSkipsTheCutscene()
    {
        using Play play = new Play();
        play.Do("button CutsceneManager StartCutscene", "frames 30", "press LeftShift", "frames 1");
        Assert.Equal("DungeonScene", Engine.ActiveScene);
    }

    [Fact]
    public void CutsceneWithoutImagesGoesStraightToTheDungeon()
    {
        using Play play = new Play();
        Play.Field<List<CutsceneManager.CutsceneImage>>(Play.Get<CutsceneManager>("CutsceneManager"), "cutsceneImages").Clear();
        play.Do("button CutsceneManager StartCutscene");
        Assert.Equal("DungeonScene", Engine.ActiveScene);
        Assert.Contains(play.Log, l => l.Contains("No cutscene images assigned"));
    }

    private static AudioSource Music() => Play.Find("Audio").GetComponent<DoubleAudioSource>().Current;

    [Fact]
    public void MusicCrossfadesPerSceneAndVolumesAreKept()
    {
        string data;
        using (Play play = new Play())
        {
            data = play.Data;
            play.Do("frames 160");
            Assert.Equal("MainMenuSound", Music().clip.name);
            Assert.Equal(1f, Music().volume);
            play.Do("button Audio ChangeMusicVolume 0.3", "button Audio ChangeSFXVolume 0.6");
            play.Do("slider MasterSlider -20", "button Options ChangeMasterVolume");
            AudioMixer mixer = (AudioMixer)play.Host.Scenes.Assets["MainMixer"];
            Assert.True(mixer.GetFloat("ExpMaster", out float master));
            Assert.Equal(-20f, master);
            play.Do("button Canvas Menu PlayGame", "frames 1", "frames 160");
            Assert.Contains(Music().clip.name, new[] { "LevelSound", "LevelSoundIntense" });
            Assert.Equal(0.3f, Music().volume, 3);
        }
        using (Play again = new Play(data: data))
        {
            again.Do("frames 160");
            Assert.Equal(0.3f, Music().volume, 3);
            AudioSource[] sources = Play.Find("Audio").GetComponents<AudioSource>();
            Assert.Equal(0.6f, sources[1].volume, 3);
        }
    }

    [Fact]
    public void F10SetsTheTransitionTriggerForOneSecond()
    {
        using Play play = new Play();
        Animator animator = Play.Get<Animator>("Transition");
        play.Do("press F10");
        Assert.Contains("Start", animator.Triggers);
        play.Do("frames 48");
        Assert.Contains("Start", animator.Triggers);
        play.Do("frames 2");
        Assert.DoesNotContain("Start", animator.Triggers);
    }
}
