using UnityEngine;

namespace SoliterPack
{
    /// <summary>
    /// Holds an audio source; Play and Stop currently do nothing.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        private AudioSource musicSource;

        // Use this for initialization
        void Start()
        {
        }

        public static void Play()
        {
        }

        public static void Stop()
        {
        }
    }
}
