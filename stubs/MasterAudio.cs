// Stand-in for the DarkTonic MasterAudio audio device: sound groups are asked for by name and a played
// sound is printed, unless the mixer is muted; playlists (music) are only muted or not.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        public static bool MixerMuted { get; set; }

        public static bool PlaylistsMuted { get; set; }

        public static void PlaySound(string sType)
        {
            if (!MixerMuted)
            {
                Debug.Log("Sound: " + sType);
            }
        }

        public static void StopAllOfSound(string sType)
        {
        }
    }
}
