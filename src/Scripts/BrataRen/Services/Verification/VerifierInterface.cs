/*
 * Receipt verification contract: an IReceipt carries the store fields, Verify checks it and
 * reports through VerificationHandler, and a receipt can be built from a string dictionary.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;

namespace BrataRen.Framework.Services.Verification
{
    public enum VerificationStatus
    {
        Ok,
        Error
    }

    public interface IReceipt
    {
        string appId { get; }
        string userId { get; }
        string bundleId { get; }
        string appVersion { get; }
        string productId { get; }
        string receipt { get; }
        string signature { get; }
    }

    /// <summary>
    /// Callback that takes a verified flag and an error object.
    /// </summary>
    public delegate void VerificationHandler(bool i_isVerified, VerificationError i_error);

    public interface IVerifier
    {
        void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_payload = null);
        IReceipt createReceiptFromDictionary(Dictionary<string, string> i_dict);
        string GetApiUrl();
    }
}
