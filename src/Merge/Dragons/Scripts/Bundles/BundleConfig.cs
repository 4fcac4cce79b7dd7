/*
 * Holds the fixed purchase and expiry settings for one bundle: purchase type, gem cost, premium
 * pack ID, the in-game item ID that stands for the bundle, timer length in seconds, and the ID of
 * a linked expired bundle.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class BundleConfig
	{
		public BundlePurchaseType PurchaseType { get; private set; }
		public int GemCost { get; private set; }
		public string PremiumPackID {get; private set;}
		public string InGameItemID {get; private set;}
		public double ExpireSeconds {get; private set;}
		public string ExpiredBundleId {get; private set;}

		public BundleConfig(BundlePurchaseType i_purchaseType, int i_gemCost, string i_premiumPackID,
							string i_inGameItemID, double i_expireSeconds, string i_expiredBundleId)
		{
			PurchaseType = i_purchaseType;
			GemCost = i_gemCost;
			PremiumPackID = i_premiumPackID;
			InGameItemID = i_inGameItemID;	
			ExpireSeconds = i_expireSeconds;
			ExpiredBundleId = i_expiredBundleId;	
		}
	}
}
