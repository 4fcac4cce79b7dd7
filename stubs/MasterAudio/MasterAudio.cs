// Stand-in for Dark Tonic's Master Audio. The game's files import DarkTonic.MasterAudio but call none of
// it (their sound goes through the game's AudioManager).
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
    }
}
