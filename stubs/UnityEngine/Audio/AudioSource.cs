// Stand-in for UnityEngine.AudioSource (audio is NOT rebuilt: nothing is heard). It keeps the state
// the code sets and reads: a looping Play is playing until Stop or Pause; a non-looping Play is playing
// until clip.length / |pitch| seconds of unscaled time have passed (checked when isPlaying is read).
// A source without a clip, or on an inactive object or disabled, does not play, and stops when its
// object goes inactive or it is disabled.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float volumeValue = 1f, pitchValue = 1f;
        bool playing;
        float endTime;

        public AudioClip clip;
        public bool loop;

        /// <summary>0 to 1.</summary>
        public float volume { get { return volumeValue; } set { volumeValue = Mathf.Clamp01(value); } }

        /// <summary>-3 to 3; the clip plays that many times faster.</summary>
        public float pitch { get { return pitchValue; } set { pitchValue = Mathf.Clamp(value, -3f, 3f); } }

        public bool isPlaying
        {
            get
            {
                if (playing && (!isActiveAndEnabled || !loop && Time.unscaledTime >= endTime))
                    playing = false;
                return playing;
            }
        }

        /// <summary>Plays the clip from its start.</summary>
        public void Play()
        {
            playing = clip != null && isActiveAndEnabled;
            if (playing)
                endTime = Time.unscaledTime + (pitchValue == 0f ? float.PositiveInfinity : clip.length / Mathf.Abs(pitchValue));
        }

        public void Stop() { playing = false; }

        public void Pause() { playing = false; }
    }
}
