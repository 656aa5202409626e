using UnityEngine;

namespace SoliterPack
{
    /// <summary>
    /// Plays the music from the audio source beside it while GlobalStat.music is on.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        private static AudioSource musicSource;

        // Use this for initialization
        void Start()
        {
            musicSource = GetComponent<AudioSource>();
            if (GlobalStat.music)
            {
                Play();
            }
        }

        public static void Play()
        {
            if (musicSource && !musicSource.isPlaying)
            {
                musicSource.Play();
            }
        }

        public static void Stop()
        {
            if (musicSource && musicSource.isPlaying)
            {
                musicSource.Stop();
            }
        }
    }
}
