/*
 * Plays sounds on layers by loading a fresh sound object under this object for each request.
 * PlaySound and PlayTimedSound both go through CreateSource, which names the object after the clip
 * path, loads the clip and files the source in its layer's list; those lists and the stop times
 * are the state Update reads later. Each frame Update stops timed sounds whose time has come and
 * destroys every source no longer playing, except on layers SoundManager reports as paused.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays each sound as an instance of the DisposableSoundPath prefab under itself, kept per layer;
/// a finished one-shot sound is removed and a timed one is stopped after its seconds.
/// </summary>
public class SoundManagerPlayer : MonoBehaviour
{
    private Dictionary<SoundLayer, List<AudioSource>> _sounds = new Dictionary<SoundLayer, List<AudioSource>>();
    /// <summary>
    /// Holds absolute Time.time values, and only for sources started by PlayTimedSound.
    /// </summary>
    private Dictionary<AudioSource, float> _stopTimes = new Dictionary<AudioSource, float>();

    public void PlaySound(string clipPath, SoundLayer layer, bool isLooping)
    {
        AudioSource source = CreateSource(clipPath, layer);
        source.loop = isLooping;
        source.Play();
    }

    public void PlayTimedSound(string clipPath, SoundLayer layer, float timeToPlay)
    {
        AudioSource source = CreateSource(clipPath, layer);
        // Looped until Update stops it: with timeToPlay 2 started at time 10, the first frame at
        // or after 12 stops it, and the same pass removes and destroys it.
        source.loop = true;
        source.Play();
        _stopTimes[source] = Time.time + timeToPlay;
    }

    public void StopAllSoundsOnLayer(SoundLayer layer)
    {
        foreach (AudioSource source in GetLayer(layer))
        {
            // Stopped sources stay in the list until the next Update of an unpaused layer removes
            // them.
            source.Stop();
        }
    }

    public void PauseSoundsOnLayer(SoundLayer layer)
    {
        foreach (AudioSource source in GetLayer(layer))
        {
            source.Pause();
        }
    }

    public void UnPauseSoundsOnLayer(SoundLayer layer)
    {
        foreach (AudioSource source in GetLayer(layer))
        {
            source.UnPause();
        }
    }

    void Update()
    {
        foreach (KeyValuePair<SoundLayer, List<AudioSource>> layer in _sounds)
        {
            // A paused layer's sounds are not playing either, but they are kept to be unpaused.
            if (SoundManager.channelPaused[layer.Key]) continue;
            // Iterates a copy, since sources are removed from the list inside the loop.
            foreach (AudioSource source in layer.Value.ToArray())
            {
                if (_stopTimes.ContainsKey(source) && Time.time >= _stopTimes[source])
                {
                    source.Stop();
                }
                if (!source.isPlaying)
                {
                    layer.Value.Remove(source);
                    _stopTimes.Remove(source);
                    Destroy(source.gameObject);
                }
            }
        }
    }

    private AudioSource CreateSource(string clipPath, SoundLayer layer)
    {
        GameObject go = Utils.LoadResourceUnderParent(Settings.DisposableSoundPath, transform);
        // Named by clip path, which is how Program.Show lists playing sounds.
        go.name = clipPath;
        AudioSource source = go.GetComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>(clipPath);
        GetLayer(layer).Add(source);
        return source;
    }

    private List<AudioSource> GetLayer(SoundLayer layer)
    {
        // A layer's list is made on first use, so stopping or pausing a layer never used just
        // leaves an empty list.
        if (!_sounds.ContainsKey(layer))
        {
            _sounds.Add(layer, new List<AudioSource>());
        }
        return _sounds[layer];
    }
}
