using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace MergeDragons.Tests
{
    /// The services that GGApp.Init registers first (the key-value store over PlayerPrefs), plus any a test adds,
    /// loaded through the ServiceLocator as the boot does; torn down and wiped on Dispose.
    internal sealed class S3Services : IDisposable
    {
        public readonly PersistencyService DB;

        public S3Services(Dictionary<Type, IService> extra = null)
        {
            ServiceLocator.Instance.DestroyServices();
            FrameDriver.Reset();
            DB = new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() });
            DB.DeleteAll();
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> { { typeof(IPersistencyService), DB } });
            if (extra != null)
            {
                ServiceLocator.Instance.LoadServices(extra);
            }
        }

        public void Dispose()
        {
            DB.DeleteAll();
            ServiceLocator.Instance.DestroyServices();
            FrameDriver.Reset();
        }
    }

    /// A scene object to run coroutines on, as the Game object does.
    public class S3Host : MonoBehaviour
    {
    }
}
