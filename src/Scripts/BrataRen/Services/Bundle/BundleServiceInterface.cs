/*
 * Contract for a service that stores bundles by id, reports their status, runs their timers and
 * turns a bundle into loot contents for a drawn chest object.
 */
using BrataRen.Framework.Services.SocialNetwork.Facebook;

namespace BrataRen.MergeDragons
{
	public interface IBundleService : global::BrataRen.Framework.Services.IService
	{
		void AddBundle(BundleData i_bundle);
		BundleData GetBundle(string i_bundleId);
		BundleStatus GetBundleStatus(string i_bundleId);
		void RefreshBundleData();
		void StartBundleTimer(string i_bundleID, bool i_listen = true);
		void StopBundleTimer(string i_bundleID);
		void CreateLootContentsFromBundle(BundleData i_bundleData, DrawnObject i_bundleChestDrawnObject);
	}
}
