// Stand-in for the Unity engine's AudioSource: keeps its clip and settings; no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        public void Play() { }
        public void Stop() { }
    }
}
