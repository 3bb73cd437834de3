// Stand-in for the Unity engine's audio API (AudioClip, AudioSource, UnityEngine.Audio), written for this project.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object { }

    // There is no sound device: a source holds its clip and settings and plays until stopped.
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        float vol = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
