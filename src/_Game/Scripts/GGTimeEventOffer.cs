/*
 * Holds the plain data of one timed event offer: a sprite name, resource and dragon definitions,
 * amounts and reward strings.
 */
using BrataRen.MergeDragons;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGTimedEventOffer
	{   
		public string EventCurrencySprite;
		public MatchObjectDefinition ResourceDefinition;
		public int ResourceAmount;
		public MatchObjectDefinition DragonDefinition;
		
		public int GoldAmount;
		public string[] SoftCurrencyRewards;
	}
}
