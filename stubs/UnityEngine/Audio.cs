// Stand-in for UnityEngine's AudioSource and AudioClip: silent; a source plays for its clip's length in frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A silent clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    public class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> s_playing = new List<AudioSource>();
        int m_frames;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            m_frames = clip != null ? (int)(clip.length / Time.deltaTime) : 1;
            if (!s_playing.Contains(this)) s_playing.Add(this);
        }

        internal static void Tick()
        {
            for (int i = s_playing.Count - 1; i >= 0; i--)
            {
                AudioSource s = s_playing[i];
                if (--s.m_frames <= 0 || !s) { s.isPlaying = false; s_playing.RemoveAt(i); }
            }
        }
    }
}
