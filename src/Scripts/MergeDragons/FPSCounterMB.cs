using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>Counts rendered frames and gives the frame rate of the last half second, as text.</summary>
    public class FPSCounterMB : MonoBehaviour
    {
        const float k_sampleSeconds = 0.5f;

        int m_frames;
        float m_elapsed;

        public float FramesPerSecondValue { get; private set; }

        public string FramePerSecond { get; private set; } = string.Empty;

        void Update()
        {
            m_frames++;
            m_elapsed += Time.unscaledDeltaTime;
            if (m_elapsed < k_sampleSeconds)
            {
                return;
            }
            FramesPerSecondValue = m_frames / m_elapsed;
            FramePerSecond = FramesPerSecondValue.ToString("0.0");
            m_frames = 0;
            m_elapsed = 0f;
        }
    }
}
