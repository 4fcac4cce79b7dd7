namespace BrataRen.MergeDragons.DragonBook
{
	// The dragon book's data, loaded once by Game (DragonBreedLoader). Not the debug tools' save snapshot
	// BrataRen.MergeDragons.DebugTools.GameData.
	public static class GameData
	{
		public static DragonBreed[] breeds = new DragonBreed[0];
	}
}
