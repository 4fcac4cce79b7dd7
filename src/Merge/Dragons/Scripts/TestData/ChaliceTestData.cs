/*
 * JSON shape for chalice test settings. Nullable fields stay null when absent, which lets the
 * manager fall back to defaults.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class ChaliceTestData
    {
        public int? chaliceCap;
        public int? startingChaliceCount;
        public int? chaliceRefreshDurationSeconds;
        public Dictionary<string, int> chaliceCostByLevelId;
    }
}
