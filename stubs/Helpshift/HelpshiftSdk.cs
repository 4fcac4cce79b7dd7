// Stand-in for the Helpshift SDK for Unity (customer support: FAQs and conversations). No Helpshift screen or server:
// install is logged, showFAQs recorded and logged; requestUnreadMessagesCount answers "0" unread messages with the
// message didReceiveUnreadMessagesCount, sent (as the SDK's UnitySendMessage does) to the live objects whose
// components have that method.
using System.Collections.Generic;
using UnityEngine;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static readonly HelpshiftSdk s_Instance = new HelpshiftSdk();

        public static HelpshiftSdk getInstance() { return s_Instance; }

        public readonly List<Dictionary<string, object>> ShownFAQs = new List<Dictionary<string, object>>();

        public void install()
        {
            Debug.Log("[Helpshift stand-in] installed");
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            ShownFAQs.Add(configMap);
            Debug.Log("[Helpshift stand-in] showFAQs " + HSMiniJSON.Json.Serialize(configMap));
        }

        public void requestUnreadMessagesCount(bool isAsync)
        {
            var seen = new HashSet<GameObject>();
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (mb.GetType().GetMethod("didReceiveUnreadMessagesCount") != null && seen.Add(mb.gameObject))
                {
                    mb.gameObject.SendMessage("didReceiveUnreadMessagesCount", "0", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
