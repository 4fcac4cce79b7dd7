/*
 * Adds a tap-to-upgrade option to an in-world object. Start spawns a hidden upgrade widget at the
 * object's position and aims it at this object, and OnDestroy removes the widget too.
 * OnUpgradeClicked confirms an upgrade to the next definition in the object's chain. On acceptance
 * it starts a delayed coroutine that charges premium currency equal to the object's strength and
 * swaps in the upgraded object. The flag that coroutine sets makes later clicks return at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons.UI;

public class DirectUpgradeObject : MonoBehaviour
{
	private Component_NGUI_DirectUpgrade m_directUpgradeUI;

	private bool _isTempleUpgrading = false;

	private void Start()
	{
		// Load the Direct Upgrade prefab.
		var prefab = Instantiate(Resources.Load("NGUI_InWorld_DirectUpgrade")) as GameObject;
		prefab.transform.position = this.transform.position;
		m_directUpgradeUI = prefab.GetComponent<Component_NGUI_DirectUpgrade>();
		m_directUpgradeUI.gameObject.SetActive(false); // Hide it until we tap this object.

		m_directUpgradeUI.SetTarget(Vector3.up, this.gameObject);

	}

	public Component_NGUI_DirectUpgrade GetDirectUpgradeUI()
	{
		return m_directUpgradeUI;
	}

	void OnDestroy()
	{
		if (m_directUpgradeUI != null)
			Destroy(m_directUpgradeUI.gameObject);
	}

	public void OnUpgradeClicked()
	{
		if (_isTempleUpgrading)
			return;

		var m_owner = GetComponent<DrawnObject>();
		MatchObjectDefinition nextInChain = m_owner.Definition.ChainObj.GetNextAfter(m_owner.Definition);
		
		// The preview's reward count is spawn-cycle charges times the minimum spawned per pulse.
		// The price is the owner's strength truncated to an int.
		var upgradeConfirm = new UpgradeConfirmationDefinition(m_owner.Definition, nextInChain,
			MatchObjectDefinition.Definitions[nextInChain.SpawnDefinition.SpawnNearby_LootTable.GetDefaultLootPrefab()], 
			nextInChain.SpawnDefinition.SpawnCycleCharges * nextInChain.SpawnDefinition.SpawnCountPerPulse.Min, (int)m_owner.Strength);
		PopupManager.Show(upgradeConfirm.SetCallbacks(() =>
		{
			// This check only decides whether to start the effects and the coroutine. Nothing is
			// charged until the delay ends.
			if (Currencies.CanAfford(CurrencyID.Premium, (int)m_owner.Strength))
			{
				StartCoroutine(UpgradeTempleAfterDelay(m_owner, nextInChain));

				Globals.CreateFromPrefabAt("TempleFX", m_owner.transform.position);
				Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_TempleUpgrade, 1.3f);
				m_directUpgradeUI.gameObject.SetActive(false);
			}
			else
			{
				Currencies.ShowNotEnoughPremiumCurrency(false,false);
			}
		}, () =>
		{
			m_directUpgradeUI.gameObject.SetActive(false);
		}));

	}

	IEnumerator UpgradeTempleAfterDelay(DrawnObject current, MatchObjectDefinition upgraded)
	{
		_isTempleUpgrading = true;

		// Wait.
		yield return new WaitForSeconds(5f);

		// Okay let's do it.
		var casted = GetComponent<DrawnObject>();

		// Double-check we still can afford, in case they did a bunch of Merges and the temple movement uses a bunch of premium...
		if (Currencies.CanAfford(CurrencyID.Premium, (int)casted.Strength))
		{
			// Strength is read again here, so the charge uses its value after the five-second
			// wait, not the one shown in the dialog.
			Currencies.Charge(CurrencyID.Premium, (int)casted.Strength, BrataRen.MergeDragons.EnumEconSpendType.UPGRADE_ZEN_TEMPLE, casted.Definition);
			var newTemple = current.DestroyAndReplaceWith(upgraded);
			Globals.CreateFromPrefabAt("ParticleRoot_OpenChest2", newTemple.transform.position);
			Globals.CreateFromPrefabAt("ParticleRoot_EarthImpact", newTemple.transform.position);
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_StarImpact);
			Tween.ShakeCamera_VerticalImpact();
		}
	}

}
