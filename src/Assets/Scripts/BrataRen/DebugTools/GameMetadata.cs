using System;

namespace BrataRen.MergeDragons.BrataRen.LevelData
{
    // The metadata saved beside a cloud save (key "save_metadata"): the JSON of GGSaveMetaData.
    public struct GameMetadata
    {
        public DateTime date;
        public int stars;
        public int dragonPower;
        public string appVersion;
        public string friendTag;
    }
}
