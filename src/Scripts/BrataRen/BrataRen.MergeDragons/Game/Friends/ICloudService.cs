using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Key/value cloud storage of the player's data.
    /// </summary>
    public interface ICloudService : IService
    {
        Task<bool> Upload(Dictionary<string, string> data);
        Task<Dictionary<string, string>> Download(params string[] keys);
    }
}
