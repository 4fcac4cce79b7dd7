/*
 * Keeps one timed event offer built from an event definition and hands out its rewards when it is
 * bought. LoadTimedOffer fills the shared static offer, GetCurrentOffer returns it to callers, and
 * OnPurchaseEventOffer reads it, so a load must come before a purchase. A purchase records the
 * offer id and then branches. In a home area, every reward goes into one loot orb dropped on the
 * board. Elsewhere, items and the dragon are queued as bring-home rewards and the event bar is
 * animated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGTimedEventOfferManager
    {
        /// <summary>
        /// The single offer kept between calls; it stays null until a definition with a dragon id
        /// is loaded, and each such load replaces it.
        /// </summary>
        private static GGTimedEventOffer _timedEventOffer;

        // Called when timed offer class gets activated. Updates the _timedEventOffer that panel references
        public static void LoadTimedOffer(GGEventDefinition eventDefinition)
        {
            if (eventDefinition == null)
            {
                Globals.RecordException("TimedEventOffer", "Tried to load timed offer with null event definition!");
                return;
            }

            // A second load is allowed: it only logs a warning, and the offer is then overwritten
            // below.
            if (_timedEventOffer != null)
            {
                UnityEngine.Debug.LogWarning("[TimedEventOffer] Loaded another timed offer after we already had one in memory: " + _timedEventOffer.EventCurrencySprite);
            }

            // Without a dragon id no offer is built, so the previous offer, or null, stays in
            // place even though the log below still reports a load.
            if (!string.IsNullOrEmpty(eventDefinition.GetDragonId()))
            {
                _timedEventOffer = new GGTimedEventOffer
                {
                    EventCurrencySprite = eventDefinition.GetEventResourceIconSpriteName(),
                    ResourceDefinition = MatchObjectDefinition.Definitions[eventDefinition.GetEventResourceId()],
                    ResourceAmount = eventDefinition.GetEventCurrency(),
                    DragonDefinition = MatchObjectDefinition.Definitions[eventDefinition.GetDragonId()],
                    GoldAmount = eventDefinition.GetSoftCurrency(),
                    SoftCurrencyRewards = eventDefinition.GetSoftCurrencyRewards()
                };
            }

            Globals.RecordLog("[TimedEventOffer] Loaded new timed event offer for event: " + eventDefinition.GetEventName());
        }

        public static GGTimedEventOffer GetCurrentOffer()
        {
            return _timedEventOffer;
        }

        public static string GetUniqueEventIdForTimedOffer(GGEventDefinition eventDefinition)
        {
            // Use level id instead of event id so that it's not the same throughout 2 events
            return "event_timed_offer_" + eventDefinition.GetLevelId();
        }

        /// <summary>
        /// Grants the rewards of the offer stored by LoadTimedOffer, while the dragon is looked up
        /// again from the passed definition rather than taken from the stored offer.
        /// </summary>
        public static void OnPurchaseEventOffer(GGEventDefinition eventDefinition)
        {
            var offerId = GetUniqueEventIdForTimedOffer(eventDefinition);
        
            Globals.RecordLog("[TimedEventOffer] Purchase event offer: event=" + eventDefinition.GetEventName() + ", offerId=" + offerId);
        
            // Without a loaded offer nothing is recorded or granted; the exception is logged and
            // the method returns.
            if (_timedEventOffer == null)
            {
                Globals.RecordException("NullPurchaseEventOffer", "[TimedEventOffer] Called OnPurchaseEventOffer with a null event offer!");
                return;
            }

            ShopSaveManager.EventTimedOfferPurchased(offerId);

            var dragonDef = MatchObjectDefinition.Definitions[eventDefinition.GetDragonId()];

            if (Game.InAHomeArea)
            {
                // Dragon reward is at the end of the list. This will be the loot orb treasure reward.

                // Don't need to add to the loot bundle for resources because they are awarded immediately inside the call to RecieveEventCurrency.
                var orbRewards = GGEventManager.RecieveEventCurrency(_timedEventOffer.ResourceAmount);

                // The list returned for the event currency becomes the orb's contents, so
                // soft-currency items are appended after it and the dragon goes last.
                foreach (var itemId in _timedEventOffer.SoftCurrencyRewards)
                {
                    var itemDef = MatchObjectDefinition.Definitions[itemId];
                    orbRewards.Add(itemDef);
                }
                orbRewards.Add(dragonDef);
                
                DropRewardsInsideOrb(orbRewards);
            }
            else
            {
                // Since we're far away in a level, can't spawn a loot orb, so the items are added to the bring home rewards.
                foreach (var itemId in _timedEventOffer.SoftCurrencyRewards)
                {
                    SaveLoad.AddItemToSavedBringHomeRewards(MatchObjectDefinition.Definitions[itemId].PrefabName);
                }

                // Progress is read before the currency is added so the bar can animate from the
                // old value to old plus the offer amount, e.g. 40 to 40 + 25 = 65, each converted
                // by GetEventProgress.
                var oldProgress = GGEventManager.GetEventSaveDataForCurrentEvent().m_eventProgress;
                GGEventManager.RecieveEventCurrency(_timedEventOffer.ResourceAmount);

                // The animation is skipped when no event bar instance exists; the currency has
                // already been granted either way.
                if (Singleton<Component_NGUI_EventBar>.Exists)
                {
                    Singleton<Component_NGUI_EventBar>.Instance.AnimateIncrease(
                        GGEventManager.GetCurrentEvent().GetEventProgress(oldProgress),
                        GGEventManager.GetCurrentEvent().GetEventProgress(oldProgress + _timedEventOffer.ResourceAmount),
                        GGEventManager.GetCurrentEvent().GetRewardTiers());
                }

                SaveLoad.AddItemToSavedBringHomeRewards(dragonDef.PrefabName);
            }

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);
        }

        /// <summary>
        /// Spawns one loot orb from the first definition and adds every later one as treasure, so a
        /// list of four gives an orb holding three treasures; an empty list spawns nothing.
        /// </summary>
        private static void DropRewardsInsideOrb(List<MatchObjectDefinition> objs)
        {
            if (objs.Count == 0)
                return;
            
            var spawnedOrb = LootOrb.Create(objs[0].PrefabName);
            var orb = spawnedOrb.GetComponent<LootOrb>();

            for (var i = 1; i < objs.Count; i++)
            {
                // Null or prefab-less entries are logged and skipped without stopping the
                // remaining treasures.
                if (string.IsNullOrEmpty(objs[i]?.PrefabName))
                    UnityEngine.Debug.LogError("[TimedEventOffer] Tried to add an undefined prefab to timed event offer reward!");
                else
                    orb.AddTreasure(objs[i].PrefabName);
            }
            
            spawnedOrb.ScaleRestingScale(1.5f);
            spawnedOrb.RestoreLocalScale();
            
            spawnedOrb.SetLabel("Script/Level_OrbRewardsLable");
            spawnedOrb.CustomLootBundle.IsLevelReward = true;
            
            // Hardcoded particle root from Resources/ prefabs
            var particlesPrefab = Globals.CreateFromPrefab("ParticleRoot_LevelLootOrb");
            particlesPrefab.transform.parent = spawnedOrb.transform;
            particlesPrefab.transform.localPosition = new Vector3(0f, 0.3f, 0.2f);
            
            // Prefers the meta cell nearest the screen center; if none is found, the orb drops
            // onto any free meta cell instead.
            var closestCell = Singleton<Board>.Instance.GetClosestMetaCellToScreenCenter();
            if (closestCell != null)
            {
                Globals.SwoopDropToMetaCell(spawnedOrb, closestCell, spawnedOrb.Position2D);
            }
            else
            {
                Globals.SwoopDropToFreeMetaCell(spawnedOrb);
            }
        }
    }
}
