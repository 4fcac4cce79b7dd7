/*
 * One entry granted by a bundle: an item ID, its kind, and an amount that defaults to 0 when not
 * given.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class BundleItem
	{
		public string BundleItemID { get; private set; }
		public BundleItemType Type { get; private set; }
		public int Amount { get; private set; }

		public BundleItem()
		{

		}

		public BundleItem(string i_bundleItemID, 
					  	  BundleItemType i_type,
						  int i_amount = 0)
		{
			BundleItemID = i_bundleItemID;
			Type = i_type;
			Amount = i_amount;
		}
	}
}
