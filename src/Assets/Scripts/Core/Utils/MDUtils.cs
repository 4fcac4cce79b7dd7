
/*
 * Static game helpers; IsGemLockedChest returns true when the drawn object has the EggChests or
 * NestVaults category.
 */
namespace BrataRen.MergeDragons
{
    public static class MDUtils
    {
        public static void InitStatValues()
        {
        }
        public static bool IsGemLockedChest(DrawnObject drawnObject)
        {
            return drawnObject.HasCategory(CategoryID.EggChests) || drawnObject.HasCategory(CategoryID.NestVaults);
        }
    }

}
