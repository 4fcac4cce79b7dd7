using System;
using System.Collections.Generic;

namespace BrataRen.Framework.GGAnalytics.SDK
{
    /// <summary>
    /// Settings of the GGAnalytics SDK: the app, the user, the buffer and extra values added to every event's payload.
    /// </summary>
    public class GAConfig
    {
        public string ApplicationId;
        public string ApplicationVersion;
        public string IDFA;
        public string UserUniqueId;
        public Dictionary<string, Func<string>> PayloadAdditions = new Dictionary<string, Func<string>>();
        public BufferType bufferType = BufferType.SYNC;

        public bool Enabled { get; private set; }
        public Mode Mode { get; private set; } = Mode.NORMAL;

        public GAConfig(bool i_enabled)
        {
            Enabled = i_enabled;
        }

        public void SetMode(Mode i_mode)
        {
            Mode = i_mode;
        }

        public void SetIDFA(string i_idfa)
        {
            IDFA = i_idfa;
        }

        public void SetUserId(string i_userId)
        {
            UserUniqueId = i_userId;
        }
    }
}
