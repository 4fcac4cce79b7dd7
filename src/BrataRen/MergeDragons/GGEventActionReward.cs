/*
 * Serializable data pairing a game action with currency multipliers, each matched by category,
 * prefab name, breed rarity and level, with category defaulting to any.
 */
using System;
using BrataRen.MergeDragons.Goals;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	[Serializable]
	public class GGEventActionReward
	{
		public GameActionTypeID Action;
		public GGeventActionRewardMultiplier[] Multipliers;
	}

	[Serializable]
	public class GGeventActionRewardMultiplier
	{
		public CategoryID Category = CategoryID.ANY;
		public string PrefabName = null;
		public RarityID BreedRarity;
		public int Level = 0;
		public int CurrencyMultiplier = 0;
	}
}
