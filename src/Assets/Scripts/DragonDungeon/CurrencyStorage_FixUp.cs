/*
 * Keeps the Emblems and Stone caps at least as large as the base storage plus the strength of
 * every storage building that passes Verify. Start reads a saved flag; if it is unset, the first
 * Update spent in an unpaused home area runs the check at once and saves the flag. After that, the
 * check repeats each time the 300-second timer finishes. The timer only advances while the player
 * is in a home area and the simulation is running. Caps are only ever raised here, never lowered.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class CurrencyStorage_FixUp : MonoBehaviour
{

    /// <summary>
    /// Set by Start when the saved flag is unset, so the first eligible Update checks at once
    /// instead of waiting for the timer.
    /// </summary>
    private bool forceFix = false;
    private void Start()
    {
        if (!GGServices.GetDB().GetBool("sttg/homecapvaluefixexecuted", false))
        {
            forceFix = true;
        }
    }

    private Timer m_secondsBetweenChecks = new Timer(300.0f);

    void Update()
    {
        if (!Game.InAHomeArea || Game.IsSimulationPaused())
        {
            return;
        }
        // Ticks only after the home-area and pause guard, so time spent elsewhere does not count
        // toward the interval.
        m_secondsBetweenChecks.Update(Time.deltaTime);
        if (!forceFix)
        {
            if (m_secondsBetweenChecks.Done)
            {
                CheckStorage();
                m_secondsBetweenChecks.Reset();
            }
        }
        else
        {
            // Cleared before the check, and the flag is saved after it, so this immediate pass
            // runs once per save rather than once per launch.
            forceFix = false;
            CheckStorage();
            GGServices.GetDB().SetBool("sttg/homecapvaluefixexecuted", true);
        }
    }

    public void CheckStorage()
    {
        CheckCoinStorageForType(CategoryID.CoinStorage, CurrencyID.Emblems);
        CheckCoinStorageForType(CategoryID.StoneStorage, CurrencyID.Stone);
    }

    /// <summary>
    /// Recomputes the cap a currency should have from the buildings in a storage category. Example:
    /// base 100 plus two verified buildings of strength 50 gives 200. If the category has no entry,
    /// the method returns and leaves the cap unchanged.
    /// </summary>
    private void CheckCoinStorageForType(
        CategoryID storageBuildingCategory, 
        CurrencyID currencyID)
    {
        if (!DrawnObject.CategoryObjects.ContainsKey(storageBuildingCategory))
        {
            return;
        }
        int totalCap = Globals.CurrencyBaseStorageAmounts[currencyID];
        foreach (DrawnObject o in DrawnObject.CategoryObjects[storageBuildingCategory])
        {
            if(o.Verify())
            {
                totalCap += (int) o.Definition.GetStrength();
            }
        }

        // A mismatch is only logged; a cap that is above the total is left as it is.
        if (Currencies.CurrencyCaps[currencyID] != totalCap)
        {
            Globals.LogUnityMessage(
                currencyID.ToString() + " storage check. Have: " + Currencies.CurrencyCaps[currencyID] + " [should have: " + totalCap + "]");
        }

        Currencies.MakeSureCapIsAtLeast(currencyID, totalCap);
    }
}
