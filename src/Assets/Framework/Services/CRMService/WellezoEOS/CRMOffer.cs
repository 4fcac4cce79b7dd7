/*
 * Plain property bag describing one CRM offer: its identity, type, bundle, price, savings,
 * currency, display text, image and raw data. It has no behaviour of its own.
 */
using System;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    public class CRMOffer
    {
        public string Id { get; set; }
        public string OfferType { get; set; }
        public string BundleId { get; set; }
        public string Name { get; set; }
        public bool IsOneTime { get; set; }

        /// <summary>
        /// Stored as a TimeSpan, so this is a length of time rather than an end date.
        /// </summary>
        public TimeSpan Duration { get; set; }

        public string OfferedItems { get; set; }
        public int Price { get; set; }
        public float Savings { get; set; }
        public string Description { get; set; }
        public string ImageLink { get; set; }
        public string Currency { get; set; }
        public string Data { get; set; }
    }
}
