namespace BrataRen.MergeDragons.DragonBook
{
	// One dragon breed (a merge chain) of the breeds sheets "_Data_Breeds" / "_Data_Breeds_Event".
	public class DragonBreed
	{
		public string id;
		public MonsterTypeID type;
		public RarityID rarity;
		public int sortOrder;
		public string shortNameKey;
	}
}
