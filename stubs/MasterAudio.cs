// Stand-in for MasterAudio (DarkTonic's audio manager): there is no sound here, so each call logs
// what it would play.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
        public static void StartPlaylist(string playlistName) => Debug.Log("[music] " + playlistName);

        public static void StopAllPlaylists() => Debug.Log("[music] stop");

        public static void PlaySound(string sType, float volumePercentage = 1, float pitch = 1, float delaySoundTime = 0)
        {
            Debug.Log("[sound] " + sType + (delaySoundTime > 0 ? " in " + delaySoundTime + " s" : ""));
        }
    }
}
