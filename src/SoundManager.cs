/*
 * Static sound front end that keeps per-layer mute and pause flags and forwards playback to a
 * SoundManagerPlayer component. Init must run before any other call, because it builds the flag
 * tables from saved preferences and finds or creates the player object. Each event type maps to
 * one or more clip names under Sounds/. PlaySound picks one of them at random, but only when the
 * layer is neither muted nor paused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SoundManager
{
    #region Constants, Enums and Properties
    
    /// <summary>
    /// Set in Init; every playback, stop and pause call forwards to it.
    /// </summary>
    private static SoundManagerPlayer _player;

    /// <summary>
    /// Both tables get one entry per SoundLayer in Init, seeded from PlayerPrefs keys such as
    /// soundMute/Main, where a stored 1 means true.
    /// </summary>
    public static Dictionary<SoundLayer, bool> channelMute;
    public static Dictionary<SoundLayer, bool> channelPaused;

    #endregion

    #region Dictionaries

    /// <summary>
    /// Events with several clips get a random variation on each play, so Vomits picks one of its
    /// three clips.
    /// </summary>
    private static Dictionary<SoundEventType, List<string>> _filePathMapping = new Dictionary<SoundEventType, List<string>>
    {
        {SoundEventType.BabyCatAppear, new List<string>() {"baby-cat-appear-1", "baby-cat-appear-2"}},
        {SoundEventType.CatDrop, new List<string>() {"cat-drop"}},
        {SoundEventType.CatMergeAppear, new List<string>() {"cat-merge-appear-1", "cat-merge-appear-2", "cat-merge-appear-3", "cat-merge-appear-4", "cat-merge-appear-5"}},
        {SoundEventType.CatMergeGrow, new List<string>() {"cat-merge-up-stage"}},
        {SoundEventType.CatMergeFinal, new List<string>() {"merge-stage-final_3-pitched"}},
        {SoundEventType.CatPickup, new List<string>() {"cat-pick-up-1", "cat-pick-up-2"}},
        {SoundEventType.CoinGet, new List<string>() {"coin-get"}},
        {SoundEventType.DiamondGet, new List<string>() {"diamond-get"}},
        {SoundEventType.MergePoof, new List<string>() {"merge-poof"}},
        {SoundEventType.MoundAppear, new List<string>() {"mound-appear"}},
        {SoundEventType.MoundOpen, new List<string>() {"mound-open"}},
        {SoundEventType.StageDown, new List<string>() {"stage-down"}},
        {SoundEventType.StageUp, new List<string>() {"stage-up"}},
        {SoundEventType.Vomits, new List<string>() {"vomit-1", "vomit-2", "vomit-3"}},
        {SoundEventType.Music, new List<string>() {"music"}}
    };

    #endregion

    #region Sound Control - Play
    
    public static void Init()
    {
        channelMute = new Dictionary<SoundLayer, bool>();
        channelPaused = new Dictionary<SoundLayer, bool>();
        // A missing preference key reads as 0, so on a first launch every layer starts unmuted and
        // unpaused.
        foreach (SoundLayer value in Enum.GetValues(typeof(SoundLayer)))
        {
            channelMute.Add(value, (PlayerPrefs.GetInt("soundMute/" + value, 0) == 1));
            channelPaused.Add(value, (PlayerPrefs.GetInt("soundPaused/" + value, 0) == 1));
        }

        // Create SoundManagerPlayer if not existing
        GameObject _playerGo = GameObject.Find("SoundManagerPlayer");

        
        // An existing SoundManagerPlayer object is reused, so repeated Init calls keep a single
        // player. A newly made one survives scene loads through DontDestroyOnLoad.
        if (_playerGo == null)
        {
            _playerGo = new GameObject("SoundManagerPlayer");
            _player = _playerGo.AddComponent<SoundManagerPlayer>();
            UnityEngine.Object.DontDestroyOnLoad(_playerGo);
        }
        else
        {
            _player = _playerGo.GetComponent<SoundManagerPlayer>();
        }
    }

    public static void StopSoundLayer(SoundLayer layer)
    {
        _player.StopAllSoundsOnLayer(layer);
    }
    
    // Sets mute on the group of sounds only not the entire Audio Group
    
    public static void MuteAllLayers()
    {
        foreach (SoundLayer layer in Enum.GetValues(typeof(SoundLayer)))
        {
            MuteSoundLayer(layer);
        }
    }

    public static void UnMuteAllLayers()
    {
        foreach (SoundLayer layer in Enum.GetValues(typeof(SoundLayer)))
        {
            UnMuteSoundLayer(layer);
        }
    }
    
    /// <summary>
    /// Muting only sets and saves the flag. Sounds already playing keep going, but later PlaySound
    /// and PlayTimedSound calls on the layer return early.
    /// </summary>
    public static void MuteSoundLayer(SoundLayer layer)
    {    
        channelMute[layer] = true;
        
        PlayerPrefs.SetInt("soundMute/" + layer, 1);
        PlayerPrefs.Save();
    }
    
    public static void UnMuteSoundLayer(SoundLayer layer)
    {
        channelMute[layer] = false;

        PlayerPrefs.SetInt("soundMute/" + layer, 0);
        PlayerPrefs.Save();
    }

    public static void PauseAllLayers()
    {
        foreach (SoundLayer layer in Enum.GetValues(typeof(SoundLayer)))
        {
            PauseSoundLayer(layer);
        }
    }

    public static void UnPauseAllLayers()
    {
        foreach (SoundLayer layer in Enum.GetValues(typeof(SoundLayer)))
        {
            UnPauseSoundLayer(layer);
        }
    }
    
    /// <summary>
    /// Pausing sets the flag and pauses the player's sounds on the layer, and new sounds stay
    /// blocked until the layer is unpaused.
    /// </summary>
    public static void PauseSoundLayer(SoundLayer layer)
    {
        channelPaused[layer] = true;
        _player.PauseSoundsOnLayer(layer);
    }

    public static void UnPauseSoundLayer(SoundLayer layer)
    {
        channelPaused[layer] = false;
        _player.UnPauseSoundsOnLayer(layer);
    }

    public static bool IsLayerMuted(SoundLayer layer)
    {
        return channelMute[layer];
    }

    /// <summary>
    /// Does nothing on a muted or paused layer. Otherwise it resolves a random clip path and passes
    /// it to the player with the looping flag.
    /// </summary>
    public static void PlaySound(SoundEventType type, SoundLayer layer = SoundLayer.Main, bool isLooping = false)
    {
        if (channelMute[layer] || channelPaused[layer])
        {
            return;
        }

        string _clipPath = GetSoundClipPathForEventType(type);
        _player.PlaySound(_clipPath, layer, isLooping);
    }
    
    /// <summary>
    /// Uses the same mute and pause gate as PlaySound and hands timeToPlay to the player unchanged.
    /// </summary>
    public static void PlayTimedSound(SoundEventType type, SoundLayer layer, float timeToPlay)
    {
        if (channelMute[layer] || channelPaused[layer])
        {
            return;
        }

        string _clipPath = GetSoundClipPathForEventType(type);
        _player.PlayTimedSound(_clipPath, layer, timeToPlay);
    }
    
    /// <summary>
    /// Builds a path such as Sounds/coin-get. The integer Random.Range excludes its upper bound, so
    /// every index from 0 to Count-1 can be chosen. An unmapped type logs an error and returns an
    /// empty path.
    /// </summary>
    private static string GetSoundClipPathForEventType(SoundEventType type)
    {
        if (_filePathMapping.ContainsKey(type))
        {
            return "Sounds/" + _filePathMapping[type][UnityEngine.Random.Range(0, _filePathMapping[type].Count)];
        }
        else
        {
            Debug.LogError("Invalid Unmapped SoundEventType in filePathMapping");
            return string.Empty;
        }
    }
    
    #endregion
}
