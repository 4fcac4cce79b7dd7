/*
 * Holds one bundle's catalog entry: ID, localization keys, type, purchase config, enable rule and
 * the items it grants. The constructor fixes every value except the item list, which can keep
 * growing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class BundleData
	{
		public string ID { get; private set; }
		public string NameLocKey { get; private set; }
		public string DescriptionLocKey { get; private set; }
		public BundleType Type { get; private set; }
		public BundleConfig Config { get; private set; }
		public BundleEnableConfig EnableConfig { get; private set; }
		public List<BundleItem> BundleItems { get; private set; }

		public BundleData(string i_id, string i_nameLocKey, string i_descriptionLocKey,
						  BundleType i_type, 
						  BundleConfig i_config,
						  BundleEnableConfig i_enableConfig,
						  List<BundleItem> i_bundleItems)
		{
			ID = i_id;
			NameLocKey = i_nameLocKey;
			DescriptionLocKey = i_descriptionLocKey;
			Type = i_type;
			Config = i_config;
			EnableConfig = i_enableConfig;
			BundleItems = i_bundleItems;
		}

		/// <summary>
		/// Creates the list on first use, so a bundle built with a null item list can be filled one
		/// item at a time, as BundleService does. Duplicate items stay as separate entries.
		/// </summary>
		public void AddBundleItem(BundleItem i_bundleItem)
		{
			if (BundleItems == null)
			{
				BundleItems = new List<BundleItem>();
			}
			BundleItems.Add(i_bundleItem);
		}
	}
}
