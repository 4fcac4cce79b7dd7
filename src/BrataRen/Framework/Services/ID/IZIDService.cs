using System;

namespace BrataRen.Framework.Services.ID
{
    /// <summary>
    /// ZID: the studio-wide id of the player, fetched once and kept.
    /// </summary>
    public interface IZIDService : IService
    {
        void GetZID(Action<string> success, Action fail);
    }
}
