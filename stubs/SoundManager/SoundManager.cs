// Replacement for DigitalRuby's SoundManager: plays music and one-shot sounds on the given AudioSource (no fading).
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.SoundManagerNamespace
{
    public static class SoundManager
    {
        private static AudioSource music;
        private static List<AudioSource> played = new List<AudioSource>();

        /// <summary>
        /// Plays the source's clip in a loop and stops the music played before on another source.
        /// volumeScale, fadeSeconds and persist are not used.
        /// </summary>
        public static void PlayLoopingMusic(AudioSource source, float volumeScale, float fadeSeconds, bool persist)
        {
            if (music && music != source) music.Stop();
            music = source;
            source.loop = true;
            source.Play();
            if (!played.Contains(source)) played.Add(source);
        }

        public static void PlayOneShotMusic(AudioSource source, AudioClip clip, float volumeScale = 1)
        {
            source.PlayOneShot(clip, volumeScale);
            if (!played.Contains(source)) played.Add(source);
        }

        /// <summary>
        /// Stops every source played through here that still exists.
        /// </summary>
        public static void StopAll()
        {
            foreach (var source in played)
                if (source) source.Stop();
            played.Clear();
            music = null;
        }
    }
}
