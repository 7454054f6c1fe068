/*
 * Builds the real scene in this process once, with prefs in a temporary file, and advances frames
 * by hand through Host.Frame. It tests what only direct calls reach: completing a store purchase,
 * a finger whose held creature is deleted, and pausing and muting sound layers. Every class in the
 * "in process" collection shares this one scene, so state carries from test to test.
 */
using System.IO;
using System.Linq;
using TabTale.Plugins.PSDK;
using UnityEngine;
using Xunit;

/// <summary>One scene, built in this process as the example builds it, for what only a test's own call can do.</summary>
public class SceneFixture
{
    public SceneFixture()
    {
        // Prefs go to a fresh temp file, so the scene starts without progress saved by other runs.
        PlayerPrefs.path = Path.GetTempFileName();
        Scene.Build();
        // Fifteen frames of 1/30 s with no touches let the scene finish starting before any test
        // runs.
        Frames(15);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Host.Frame(1 / 30f, new Touch[0]);
    }
}

/// <summary>
/// xUnit builds SceneFixture once for all classes marked with this collection and runs them one
/// after another, not in parallel.
/// </summary>
[CollectionDefinition("in process")]
public class InProcess : ICollectionFixture<SceneFixture> { }

[Collection("in process")]
public class SceneTests
{
    [Fact]
    public void ACompletedPurchaseGrantsItsRewardAndEndsAds()
    {
        Assert.True(PsdkSingleton<PSDKMgr>.Instance.bannersShown);
        int gems = Model.totalGems;
        // Turning the manager's object off and on runs Unity's OnDisable and OnEnable on its
        // components before the purchase completes.
        PSDKManager.i.gameObject.SetActive(false);
        PSDKManager.i.gameObject.SetActive(true);
        // One frame after diamond60 completes, gems rise by 60, the player is marked as having
        // bought, and banners are hidden.
        Unibiller.CompletePurchase(Settings.diamond60);
        SceneFixture.Frames(1);
        Assert.Equal(gems + 60, Model.totalGems);
        Assert.Equal(1, Model.boughtAnything);
        Assert.False(PsdkSingleton<PSDKMgr>.Instance.bannersShown);
    }

    [Fact]
    public void AFingerWhoseCreatureWasDestroyedWhileHeldGrabsTheNextOne()
    {
        Subject grabbed = null;
        // The handler records the creature a grab reports, and it is removed again before the
        // assert.
        System.Action<Subject, Vector3> grab = (s, p) => grabbed = s;
        EventManager.GrabSubject += grab;
        EventManager.RaiseCreateSubject(0, new Vector3(-2, -2));
        Subject held = StageController.Instance.GetCurrentStage().GetSubjects().Last();
        Touch(held.transform.position, TouchPhase.Began);
        // The held creature is deleted while finger 0 is still down. The finger then moves and
        // lifts, and a fresh touch on a new creature must grab that new one.
        EventManager.RaiseDeleteSubject(0, held);
        Touch(held.transform.position, TouchPhase.Moved);
        Touch(Vector3.zero, TouchPhase.Ended);
        EventManager.RaiseCreateSubject(0, new Vector3(2, -2));
        Subject next = StageController.Instance.GetCurrentStage().GetSubjects().Last();
        Touch(next.transform.position, TouchPhase.Began);
        Touch(next.transform.position, TouchPhase.Ended);
        EventManager.GrabSubject -= grab;
        Assert.Same(next, grabbed);
    }

    static void Touch(Vector3 world, TouchPhase phase)
    {
        // Sends one frame with finger 0 at the screen point of the given world position.
        Host.Frame(1 / 30f, new[] { new Touch { fingerId = 0, position = Camera.main.WorldToScreenPoint(world), phase = phase } });
    }

    [Fact]
    public void PausedOrMutedLayersStaySilent()
    {
        // Forty more frames bring exactly one playing source, the music.
        SceneFixture.Frames(40);
        AudioSource music = Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying);
        SoundManager.PauseAllLayers();
        Assert.False(music.isPlaying);
        // A coin sound requested while layers are paused is not playing afterwards, and unpausing
        // resumes the music. With Main muted, only the music plays after a frame. Once Main is
        // unmuted, the coin sound plays beside it.
        SoundManager.PlaySound(SoundEventType.CoinGet);
        SoundManager.UnPauseAllLayers();
        Assert.True(music.isPlaying);
        SoundManager.MuteSoundLayer(SoundLayer.Main);
        SoundManager.PlaySound(SoundEventType.CoinGet);
        SceneFixture.Frames(1);
        Assert.Equal(new[] { music }, Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying));
        SoundManager.UnMuteSoundLayer(SoundLayer.Main);
        SoundManager.PlaySound(SoundEventType.CoinGet);
        Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying));
    }
}
