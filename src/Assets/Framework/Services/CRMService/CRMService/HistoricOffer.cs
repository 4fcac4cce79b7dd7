/*
 * Tracks how many times an offer was shown and when it was last shown, so CanShowAgain can cap the
 * number of shows and enforce a cooldown between them.
 */
using System;

namespace BrataRen.Framework.Services.CRMService
{
    internal class HistoricOffer
    {
        public string offerID;
        public int showCounter;
        /// <summary>
        /// Time of the last show, despite the name. A new offer keeps the DateTime default, so it
        /// is never in cooldown.
        /// </summary>
        public DateTime expireDate;

        public HistoricOffer(string offerID)
        {
            this.offerID = offerID;
            this.showCounter = 0;
        }

        public bool HasCooldown(int cooldownSeconds)
        {
            return (DateTime.UtcNow - this.expireDate).TotalSeconds < cooldownSeconds;
        }

        public void IncreaseShowCounter()
        {
            showCounter++;
            expireDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Example: with maxShowCount 3 and a 60-second cooldown, an offer shown twice, last 30
        /// seconds ago, gives 2 &lt; 3 but 30 &lt; 60, so the result is false.
        /// </summary>
        public bool CanShowAgain(int maxShowCount, int cooldownSeconds)
        {
            return showCounter < maxShowCount && !HasCooldown(cooldownSeconds);
        }
    }
}
