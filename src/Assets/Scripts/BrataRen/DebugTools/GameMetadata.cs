namespace BrataRen.MergeDragons.BrataRen.LevelData
{
    /// The save metadata ("save_metadata": date, stars, dragon power, app version) as the debug tools read it
    /// from a stored game; the same record that GGCloudHandler uploads as GGSaveMetaData.
    public class GameMetadata : GGSaveMetaData
    {
    }
}
