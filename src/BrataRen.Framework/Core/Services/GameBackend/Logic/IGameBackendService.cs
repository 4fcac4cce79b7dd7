using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// Service interface of the GameBackendService (GBS): holds the modules and the connection state.
    /// </summary>
    public interface IGameBackendService : IService
    {
        bool IsAvailable { get; }

        bool IsAuthenticated { get; }

        void AddModule<T>() where T : IGameBackendServiceModule, new();

        void AddModule(Type i_moduleType);

        T GetModule<T>() where T : class;

        void RemoveModule<T>();
    }
}
