using UnityEngine;

/// <summary>
/// Definitions sharing a chain name, each stored at index ChainPosition - 1.
/// </summary>
public class DiscoveryChain
{
	/// <summary>
	/// A ChainPosition above this would index past Chain in Add.
	/// </summary>
	public static int k_MAX_CHAIN_PLANNED_FOR = 18; // This is for a speed optimization so we don't start out with a bunch of 15s.

	public MatchObjectDefinition[] Chain = new MatchObjectDefinition[k_MAX_CHAIN_PLANNED_FOR];

	/// <summary>
	/// Counts filled slots, not the highest position. Lookups assume positions 1..ChainSize have no
	/// gaps.
	/// </summary>
	public int ChainSize = 0;

	public static UberDictionary<string, DiscoveryChain> DiscoveryChains = new UberDictionary<string, DiscoveryChain>("Discovery Chains", "DiscoveryChain.cs");

	// Like Earth 2, index is 1-based.
	public static MatchObjectDefinition GetChainSiblingAtIndex(MatchObjectDefinition def, int chainOrder1Based)
	{
		if (def == null || !DiscoveryChains.ContainsKey(def.EnglishChainName)) // Every new egg-based hatchery object basically triggers this.
			return null;

		var chain = DiscoveryChains[def.EnglishChainName];
		int convertTo0Based = chainOrder1Based - 1; // We're using 1-based chain order throughout Data because it's by far the most human readable in data files.

		if (convertTo0Based < 0)
		{
			GuiManager.ErrorMessage("DiscoveryChain::GetChainSiblingAtIndex() was given a chainOrder1Based that was 0, which is not allowed. These are 1-based. In chain: " + def.EnglishChainName);
			return null;
		}

		if (convertTo0Based >= chain.ChainSize)
		{
			GuiManager.ErrorMessage("DiscoveryChain::GetChainSiblingAtIndex() was given a chainOrder1Based that was greater than the size of the chain: " + chainOrder1Based + " in chain: " + def.EnglishChainName);
			return null;
		}

		return chain.Chain[convertTo0Based];

	}

	public MatchObjectDefinition GetNextAfter(MatchObjectDefinition afterThisObject)
	{
		// ChainPosition is 1-based, so the next item's 0-based index equals it. After position 2
		// (index 1) comes index 2.
		int desired = afterThisObject.ChainPosition - 1 + 1;
		if (desired >= ChainSize)
			return null;
		return Chain[desired];
	}

	/// <summary>
	/// Position 1 creates and registers the chain, and later positions look it up by name. So each
	/// chain's position-1 definition must be added first.
	/// </summary>
	public static DiscoveryChain AddToChain(MatchObjectDefinition def)
	{
		if (!def.HasChain)
			return null;

		DiscoveryChain dChain;
		if (def.ChainPosition == 1)
		{
			dChain = new DiscoveryChain();
			DiscoveryChains.Add(def.EnglishChainName, dChain);
		}
		else
		{
			// Then it's an upgrade of an existing chain thing.
			dChain = DiscoveryChains[def.EnglishChainName];
		}

		dChain.Add(def);

		return dChain;
	}

	/// <summary>
	/// Takes a localization key and looks the chain up by its English name. Returns true as soon as
	/// one entry counts as discovered.
	/// </summary>
	public static bool IsDiscoveredBreed(string chainLocKey)
	{
		string chainName = LanguageManager.GetEnglish(chainLocKey);
		if (!DiscoveryChains.ContainsKey(chainName))
			return false;

		var chain = DiscoveryChains[chainName];
		for (int i = 0; i < chain.ChainSize; i++)
		{
			var def = chain.Chain[i];
			if (!def.IsEgg && def.m_discoveryState == DiscoveryItemStateID.Discovered || def.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable)
			{
				return true;
			}
		}
		return false;
	}

	private void Add(MatchObjectDefinition def)
	{
		// A duplicate position is reported and skipped, and ChainSize is left unchanged.
		if (Chain[def.ChainPosition - 1] != null)
		{
			GuiManager.ErrorMessage("An object wants to have the same position in a discovery chain as another object: " + def.Name + ". Fix this error in Object Definition data!");
			return;
		}
		Chain[def.ChainPosition - 1] = def;
		++ChainSize;
	}

}
