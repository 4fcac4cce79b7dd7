/*
 * Carries the Adjust attribution id to subscribers; TYPE identifies it, data stays null and the id
 * is held in adId.
 */
namespace BrataRen.Framework.Services.Analytics
{
    public class AdjustAttributionEvent : AnalyticsImplementationEvent
    {
        public const string TYPE = "AdjustAttributionEvent";

        public string adId { get; internal set; }

        public AdjustAttributionEvent(string adId) : base(TYPE, null)
        {
            this.adId = adId;
        }
    }
}
