// Stand-in for Unity's AudioClip, AudioSource and AudioListener: nothing sounds; a source prints what would be heard.
using System;

namespace UnityEngine
{
    /// <summary>A sound; placeholders last one second.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;

        public bool UnloadAudioData()
        {
            return true;
        }
    }

    /// <summary>
    /// Plays clips on engine time: prints "[sound] name" once a clip plays at a volume above 0 (again after a
    /// mute) and reports isPlaying for the clip's length (pitch-scaled).
    /// </summary>
    public class AudioSource : Behaviour
    {
        private float playStart;
        private bool playing;
        private float oneShotEnd;
        private float sourceVolume = 1f;
        private bool heard;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public float volume
        {
            get { return sourceVolume; }
            set
            {
                sourceVolume = value;
                heard = heard && value > 0f;
                PrintIfHeard();
            }
        }

        private static float Now
        {
            get { return Time.realtimeSinceStartup; }
        }

        private float Duration(AudioClip played)
        {
            return played.length / Math.Max(Math.Abs(pitch), 0.01f);
        }

        private bool MainPlaying
        {
            get { return playing && clip != null && (loop || Now - playStart < Duration(clip)); }
        }

        public bool isPlaying
        {
            get { return MainPlaying || Now < oneShotEnd; }
        }

        /// <summary>Playback position in the clip, 0 when stopped.</summary>
        public float time
        {
            get { return MainPlaying ? (Now - playStart) * Math.Abs(pitch) % clip.length : 0f; }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            playStart = Now;
            heard = false;
            PrintIfHeard();
        }

        private void PrintIfHeard()
        {
            if (!heard && sourceVolume > 0f && MainPlaying)
            {
                heard = true;
                Console.WriteLine("[sound] " + clip.name);
            }
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null)
            {
                return;
            }
            oneShotEnd = Math.Max(oneShotEnd, Now + Duration(oneShot));
            if (sourceVolume > 0f)
            {
                Console.WriteLine("[sound] " + oneShot.name);
            }
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0f;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
