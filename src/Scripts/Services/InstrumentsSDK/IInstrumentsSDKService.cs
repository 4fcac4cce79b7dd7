using System;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// Instruments SDK: helpers about the client, such as its public IP.
    /// </summary>
    public interface IInstrumentsSDKService : IService
    {
        void GetPublicIP(Action<string> i_successCallback, Action i_errorCallback);
    }
}
