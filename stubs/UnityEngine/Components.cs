// Stand-in for Unity's rendering, light, audio and animation components (SpriteRenderer, Sprite,
// Light, AudioSource, RectTransform, Animator): they hold the values the scripts set; nothing is
// drawn or heard. The Animator plays clips that the host gives it and calls their events.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1;
    }

    public class RectTransform : Transform { }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1;
        public bool isLooping;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    public class Animator : Behaviour
    {
        /// <summary>Host: the clips this animator's states play, one state per clip name.</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();
        public float speed = 1;
        AnimationClip playing;
        float clipTime;

        public void Play(string stateName)
        {
            playing = clips.FirstOrDefault(c => c.name == stateName);
            clipTime = 0;
        }

        // Advances the clip and calls each event passed on the object's behaviours, by function name.
        internal void Tick()
        {
            if (playing == null) return;
            var clip = playing;
            float from = clipTime, to = clipTime + Time.deltaTime * speed;
            while (playing == clip)
            {
                foreach (var e in clip.events.Where(e => e.time > from && e.time <= to).ToList())
                    gameObject.Message(e.functionName);
                if (to < clip.length || !clip.isLooping || clip.length <= 0) break;
                from = 0;
                to -= clip.length;
            }
            if (playing == clip) clipTime = clip.isLooping ? to : System.Math.Min(to, clip.length);
        }
    }
}
