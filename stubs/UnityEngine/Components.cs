// Stand-in for the Unity engine (UnityEngine): renderers, sprites, 2D colliders, particles and
// audio, as plain state with no drawing and no sound. Not Unity's code: written from the game's
// calls.
using System;

namespace UnityEngine
{
    /// <summary>A blank picture; its bounds are its size in world units (1 by 1 unless the host sets them).</summary>
    public class Sprite : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Renderer : Component
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public Bounds bounds
        {
            get { return new Bounds(transform.position + (sprite ? sprite.bounds.center : Vector3.zero), sprite ? sprite.bounds.size : Vector3.zero); }
        }
    }

    public abstract class Collider2D : Component
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    /// <summary>A box of the given size around its object; only an active one is hit.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 p = transform.position;
            return gameObject.activeInHierarchy && Math.Abs(point.x - p.x) <= size.x / 2 && Math.Abs(point.y - p.y) <= size.y / 2;
        }
    }

    /// <summary>An effect that is alive for its duration after it was made.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        [NonSerialized] private float startTime = Time.time;

        public bool IsAlive() { return Time.time < startTime + duration; }
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    /// <summary>Plays nothing: it keeps the state of playing its clip, which ends after the clip's length unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        [NonSerialized] private float startTime;
        [NonSerialized] private float pausedAt = -1;
        [NonSerialized] private bool playing;

        public bool isPlaying
        {
            get { return playing && pausedAt < 0 && (loop || Time.time - startTime < (clip ? clip.length : 0)); }
        }

        public void Play()
        {
            playing = true;
            pausedAt = -1;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }

        public void Pause()
        {
            if (playing && pausedAt < 0) pausedAt = Time.time;
        }

        public void UnPause()
        {
            if (pausedAt < 0) return;
            startTime += Time.time - pausedAt;
            pausedAt = -1;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }
}
