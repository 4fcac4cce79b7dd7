/*
 * Stores ad unit entries in two views that Add and Clear keep in step. A dictionary keyed by
 * device type, then by info id, serves direct lookups. A list in insertion order serves listing
 * and searches by ad unit ID. AdUnitInfo is the entry type, and its properties can be set only
 * inside this assembly.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdUnitIDStoreStack
    {
        /// <summary>
        /// Each device type gets its inner dictionary on its first Add.
        /// </summary>
        private Dictionary<AdDeviceType, Dictionary<string, AdUnitInfo>> stack;
        private List<AdUnitInfo> stackList;

        public AdUnitIDStoreStack()
        {
            stack = new Dictionary<AdDeviceType, Dictionary<string, AdUnitInfo>>();
            stackList = new List<AdUnitInfo>();
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated device type and info id pair before the list append
        /// runs, so a rejected entry never reaches the list.
        /// </summary>
        public void Add(AdUnitInfo info)
        {
            if (stack.ContainsKey(info.deviceType))
            {
                stack[info.deviceType].Add(info.infoId, info);
            }
            else
            {
                stack.Add(info.deviceType, new Dictionary<string, AdUnitInfo>()
                {
                    { info.infoId, info }
                });
            }

            stackList.Add(info);
        }

        public bool IsEmpty()
        {
            return stackList.Count == 0;
        }

        /// <summary>
        /// Checking the outer key first avoids the KeyNotFoundException a direct indexer lookup
        /// would throw for an unseen device type.
        /// </summary>
        public bool Exists(AdDeviceType deviceType, string infoId)
        {
            return stack.ContainsKey(deviceType) && stack[deviceType].ContainsKey(infoId);
        }

        public string GetAdUnitId(AdDeviceType deviceType, string infoId)
        {
            if (Exists(deviceType, infoId))
            {
                return stack[deviceType][infoId].adUnitId;
            }

            return null;
        }

        public AdUnitInfo GetAdUnitInfo(AdDeviceType deviceType, string infoId)
        {
            if (Exists(deviceType, infoId))
            {
                return stack[deviceType][infoId];
            }

            return null;
        }

        /// <summary>
        /// Scans linearly in insertion order and returns the first entry with an equal ID, or null
        /// when none matches.
        /// </summary>
        public AdUnitInfo GetAdUnitInfoByAdUnitId(string adUnitId)
        {
            AdUnitInfo result = null;
            int length = stackList.Count;

            for (int i = 0; i < length; i++)
            {
                if (stackList[i].adUnitId == adUnitId)
                {
                    result = stackList[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes to it bypass the dictionary
        /// view.
        /// </summary>
        public List<AdUnitInfo> GetAllAdUnitInfo()
        {
            return stackList;
        }

        public void Clear()
        {
            stack.Clear();
            stackList.Clear();
        }
    }

    public class AdUnitInfo
    {
        public AdDeviceType deviceType { get; internal set; }
        public string infoId { get; internal set; }
        public string adUnitId { get; internal set; }
        public AdType adType { get; internal set; }

        public AdUnitInfo(AdDeviceType deviceType,
                      string infoId,
                      string adUnitId,
                      AdType adType)
        {
            this.deviceType = deviceType;
            this.infoId = infoId;
            this.adUnitId = adUnitId;
            this.adType = adType;
        }
    }
}
