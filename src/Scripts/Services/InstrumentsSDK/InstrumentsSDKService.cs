using System;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// Instruments SDK helpers. The public IP is the one the game backend sees (Common module "getClientIP"),
    /// asked once and kept.
    /// </summary>
    public class InstrumentsSDKService : IInstrumentsSDKService
    {
        private string publicIP;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void GetPublicIP(Action<string> i_successCallback, Action i_errorCallback)
        {
            if (!string.IsNullOrEmpty(publicIP))
            {
                i_successCallback?.Invoke(publicIP);
                return;
            }

            var commonModule = GameBackend.GameBackend.CommonModule;
            if (commonModule == null)
            {
                i_errorCallback?.Invoke();
                return;
            }

            commonModule.GetClientIP(null, (payload, ip) =>
            {
                if (string.IsNullOrEmpty(ip))
                {
                    i_errorCallback?.Invoke();
                    return;
                }
                publicIP = ip;
                i_successCallback?.Invoke(ip);
            }, ex => i_errorCallback?.Invoke());
        }
    }
}
