using System.Security.Cryptography;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Sync object interface.
	/// </summary>
	public interface ISyncObject
	{
		/// <summary>
		/// Import must accept what Export produces, so state survives a round trip.
		/// </summary>
		GGSyncObject Export();

		void Import(GGSyncObject syncData);
	}
}
