/*
 * Keeps in-memory integer currency balances keyed by GGCurrencyId, loaded from and written back to
 * SaveData_PlayerData. SetNewGameData or OnLoad must run before any get or adjust, because those
 * throw for a currency that was never set.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GGCurrency
    {
        /// <summary>
        /// A MaxValue of zero or less means no upper bound; SetCurrency always creates entries with
        /// -1.
        /// </summary>
        public int Value;
        public int MaxValue;

        public GGCurrency(int value, int maxValue = -1)
        {
            Value = value;
            MaxValue = maxValue;
        }
    }


    public static class GGCurrencyManager
    {
        static Dictionary<GGCurrencyId, GGCurrency> currencies = new Dictionary<GGCurrencyId, GGCurrency>();

        public enum GGCurrencyId
        {
            EventCurrency
        }

        public static void OnLoad(SaveData_PlayerData data)
        {
            SetCurrency(GGCurrencyId.EventCurrency, data.eventCurrencyValue);
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.eventCurrencyValue = GetCurrencyValue(GGCurrencyId.EventCurrency);
        }

        public static void SetNewGameData()
        {
            SetCurrency(GGCurrencyId.EventCurrency,0);
        }

        /// <summary>
        /// Creates the entry on first use; later calls change only Value and leave MaxValue as it
        /// was.
        /// </summary>
        public static void SetCurrency(GGCurrencyId currencyId, int value)
        {
            if (!currencies.ContainsKey(currencyId))
            {
                currencies.Add(currencyId, new GGCurrency(value));
            }
            else
            {
                currencies[currencyId].Value = value;
            }
        }

        public static int GetCurrencyValue(GGCurrencyId currencyId)
        {
            if (!currencies.ContainsKey(currencyId))
            {
                throw new Exception(string.Format("Currency {0} not set", currencyId));
            }
            return currencies[currencyId].Value;
        }

        /// <summary>
        /// Applies the delta with no bounds check, so the balance can go negative or past MaxValue;
        /// TryAdjustCurrency is the checked variant.
        /// </summary>
        public static void AdjustCurrency(GGCurrencyId currencyId, int valueDelta)
        {
            if (!currencies.ContainsKey(currencyId))
            {
                throw new Exception(string.Format("Currency {0} not set", currencyId));
            }

            currencies[currencyId].Value += valueDelta;
        }

        /// <summary>
        /// Leaves the balance untouched and returns false if the result would be negative or exceed
        /// a positive MaxValue. With a balance of 10, a delta of -15 gives -5 and is rejected; with
        /// MaxValue 20, a delta of +12 gives 22 and is rejected.
        /// </summary>
        public static bool TryAdjustCurrency(GGCurrencyId currencyId, int valueDelta)
        {
            if (!currencies.ContainsKey(currencyId))
            {
                throw new Exception(string.Format("Currency {0} not set", currencyId));
            }
            
            int newValue = currencies[currencyId].Value + valueDelta;

            if (newValue < 0 || (currencies[currencyId].MaxValue > 0 && newValue > currencies[currencyId].MaxValue))
            {
                return false;
            }

            currencies[currencyId].Value += valueDelta;

            return true;
        }
    }
}
