// Stand-in for UnityEngine.ParticleSystem (rendering is NOT rebuilt: no particles exist). It keeps
// the play state the code sets: playing from Play until Stop.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = true; }

        public void Stop() { playing = false; }
    }
}
