// Stand-in for Dark Tonic's Master Audio. The game's files import DarkTonic.MasterAudio but call none of
// it (their sound goes through the game's AudioManager); PlaySound plays nothing and says so.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        /// <summary>Plays nothing: there is no sound here. Returns false (nothing played).</summary>
        public static bool PlaySound(string sType) { return false; }
        public static void StopAllOfSound(string sType) { }
    }
}
