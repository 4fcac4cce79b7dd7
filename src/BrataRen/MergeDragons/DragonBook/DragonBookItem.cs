namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookItem
    {
        /// <summary>
        /// Eggs and dragons share this one item class, so code reading an item should check type
        /// before treating it as either.
        /// </summary>
        public enum Type
        {
            Egg,
            Dragon
        }

        public enum MergeInfo // Used when creating UI to merging, do not serialize
        {
            None,
            Merge3,
            Merge5
        }

        public ulong guid;
        public Type type;
        public string breedId;
        public string name;
        public string prefab;
        public int level;
        public int dragonPower;
        public int order; // Do not serialize - used to display dragons in a specific order for player
        public MergeInfo merge; // Do not serialize - used when creating UI to merging
    }
}
