// Stands in for the project's audio helper extension (not in the first commit; audio itself is not
// rebuilt): FadeOut lowers an AudioSource's volume to 0 over some seconds of unscaled time, then stops
// it and puts the volume back. The fades run at the end of each frame (Stubs.Engine.EndOfFrame).
using System.Collections.Generic;
using Stubs;
using UnityEngine;

namespace virtualDevices
{
    public static class AudioSourceExtensions
    {
        class Fade
        {
            public AudioSource source;
            public float volume, start, seconds;
        }

        static readonly List<Fade> fades = new List<Fade>();

        static AudioSourceExtensions()
        {
            Engine.EndOfFrame += Run;
            Engine.OnReset += fades.Clear;
        }

        /// <summary>A second call while the source is fading changes nothing.</summary>
        public static void FadeOut(this AudioSource source, float seconds)
        {
            if (source == null || fades.Exists(f => f.source == source))
                return;
            Fade fade = new Fade { source = source, volume = source.volume, start = Time.unscaledTime, seconds = seconds };
            fades.Add(fade);
            if (seconds <= 0f)
                Run();
        }

        static void Run()
        {
            foreach (Fade f in fades.ToArray())
            {
                if (f.source == null)
                {
                    fades.Remove(f);
                    continue;
                }
                float done = f.seconds <= 0f ? 1f : (Time.unscaledTime - f.start) / f.seconds;
                if (done < 1f)
                {
                    f.source.volume = f.volume * (1f - done);
                    continue;
                }
                f.source.Stop();
                f.source.volume = f.volume;
                fades.Remove(f);
            }
        }
    }
}
