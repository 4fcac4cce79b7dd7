/*
 * Passes MoPub's consent callbacks on to listeners registered per GDPREvent. The constructor
 * subscribes to four static MoPubManager events. Each handler wraps its arguments in a
 * GDPREventData subtype and hands it to FireEvent, which calls that kind's listeners in the order
 * they were added. Listener arrays are replaced rather than edited, so a dispatch already under
 * way keeps walking the array it started with. Loading and showing the consent dialog go straight
 * to MoPubAndroid.
 */
using ArgumentNullException = System.ArgumentNullException;
using Action = System.Action;
using Dictionary = System.Collections.Generic.Dictionary<BrataRen.Framework.Services.Advertising.GDPREvent, System.Action<BrataRen.Framework.Services.Advertising.GDPRManager, BrataRen.Framework.Services.Advertising.GDPREventData>[]>;
using List = System.Collections.Generic.List<System.Action<BrataRen.Framework.Services.Advertising.GDPRManager, BrataRen.Framework.Services.Advertising.GDPREventData>>;

namespace BrataRen.Framework.Services.Advertising
{
    public class GDPRManager
    {
        /// <summary>
        /// Holds a key only while that kind has at least one listener, because RemoveEventListener
        /// drops the key when its last callback goes.
        /// </summary>
        private Dictionary _eventStorage;

        public bool IsApplicable
        {
            get
            {
                // An unknown applicability, with no value yet, is treated as not applicable.
                if (MoPubAndroid.IsGdprApplicable.HasValue)
                {
                    return MoPubAndroid.IsGdprApplicable.Value;
                }
                return false;
            }
        }

        public GDPRManager()
        {
            _eventStorage = new Dictionary();

            MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
            MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
            MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
            MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;
        }

        ~GDPRManager()
        {
            MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
            MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
            MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
            MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;
        }

        public void LoadConsentDialog()
        {
            MoPubAndroid.LoadConsentDialog();
        }

        public void ShowConsentDialog()
        {
            MoPubAndroid.ShowConsentDialog();
        }

        public void GrantConsent()
        {
        }

        public void RevokeConsent()
        {
        }

        private void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInformation)
        {
            // The casts map by numeric value, so ConsentStatus members must share their values
            // with MoPub's consent statuses.
            var data = new GDPREventStatusChangedData((ConsentStatus)oldStatus, (ConsentStatus)newStatus, canCollectPersonalInformation);
            FireEvent(data);
        }

        private void OnConsentDialogLoadedEvent()
        {
            var data = new GDPREventData(GDPREvent.ConsentDialogLoaded);
            FireEvent(data);
        }

        private void OnConsentDialogFailedEvent(string errorMessage)
        {
            var data = new GDPREventErrorData(GDPREvent.ConsentDialogFailed, errorMessage);
            FireEvent(data);
        }

        private void OnConsentDialogShownEvent()
        {
            var data = new GDPREventData(GDPREvent.ConsentDialogShown);
            FireEvent(data);
        }

        public void AddEventListener(GDPREvent type, System.Action<GDPRManager, GDPREventData> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            // A copy of the current array is extended and stored as a new array. The same callback
            // added twice runs twice.
            var callbackList = _eventStorage.ContainsKey(type) ? new List(_eventStorage[type]) : new List();
            callbackList.Add(callback);
            _eventStorage[type] = callbackList.ToArray();
        }

        public void RemoveEventListener(GDPREvent type, System.Action<GDPRManager, GDPREventData> callback)
        {
            if (!_eventStorage.ContainsKey(type))
            {
                return;
            }

            // List.Remove takes out one occurrence, so a callback added twice needs two removals.
            var callbackList = new List(_eventStorage[type]);
            if (callbackList.Contains(callback))
            {
                callbackList.Remove(callback);

                if (callbackList.Count == 0)
                {
                    _eventStorage.Remove(type);
                }
                else
                {
                    _eventStorage[type] = callbackList.ToArray();
                }
            }
        }

        public void RemoveEventListeners(GDPREvent type)
        {
            if (_eventStorage.ContainsKey(type))
            {
                _eventStorage.Remove(type);
            }
        }

        public void RemoveAllEventListeners()
        {
            _eventStorage.Clear();
        }

        /// <summary>
        /// Public, so code outside the MoPub handlers can raise events too. Null data throws when
        /// Type is read.
        /// </summary>
        public void FireEvent(GDPREventData data)
        {
            if (_eventStorage.ContainsKey(data.Type))
            {
                // The array is read once when the loop starts, so listeners a callback adds or
                // removes take effect from the next event.
                foreach(var f in _eventStorage[data.Type])
                {
                    f.Invoke(this, data);
                }
            }
        }

        // Note: just a empty override
        public override string ToString()
        {
            return "";
        }
    }
}
