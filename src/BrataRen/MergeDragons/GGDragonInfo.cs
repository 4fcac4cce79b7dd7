/*
 * Plain mutable record grouping a monster reference with prefab name, first name, level, power,
 * summon flag and level id.
 */
namespace BrataRen.MergeDragons
{
    public class GGDragonInfo
    {
        public Monster monster;
        public string prefabName;
        public string firstName;
        public int level;
        public int power;
        public bool isSummoned;
        public string levelId;
    }
}
