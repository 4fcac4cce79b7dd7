using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Persistency {
    /// <summary>
    /// Remote adapter of the Persistency module (GameSparks or mock).
    /// </summary>
    public interface IPersistencyRemoteAdapter {
        string Namespace { get; set; }

        void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void GetData(string i_dataKey, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError);

        void GetData(string i_dataKey, string i_dataNamespace, Action<string, string, string> i_onSuccess, Action<GameBackendServiceException> i_onError);

        void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void SetDataPartially(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError);

        void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError);
    }
}
