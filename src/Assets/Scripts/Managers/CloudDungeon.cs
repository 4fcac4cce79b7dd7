using System.Linq;

/// <summary>
/// Cloud dungeons: fog areas (the Key_ fog groups, named after CloudDungeonFogGroupID) that open when the player
/// brings the right object to their keyhole cell. A keyhole cell shows its key object (drawn only, not matchable)
/// until it is unlocked.
/// </summary>
public static class CloudDungeon
{
    public static bool IsCloudDungeonFogId(FogGroupID fogId)
    {
        return fogId >= FogGroupID.Key_A && fogId <= FogGroupID.Key_O;
    }

    public static Cell FindKeyholeCellForFogId(FogGroupID fogId)
    {
        if (!Board.Exists)
        {
            return null;
        }
        return Board.Instance.AllCells.FirstOrDefault(cell => cell != null && cell.IsKeyhole && cell.KeyedFogGroupId == fogId);
    }

    /// <summary>Turns the meta cell's anchor into the keyhole of fogGroup, showing keyDefinition as the object it waits for.</summary>
    public static DrawnObject MakeCellKeyhole(MetaCell metaCell, FogGroupID fogGroup, MatchObjectDefinition keyDefinition)
    {
        Cell keyhole = metaCell.Anchor;
        if (keyhole == null)
        {
            return null;
        }
        keyhole.IsKeyhole = true;
        keyhole.IsUnlocked = false;
        keyhole.KeyedFogGroupId = fogGroup;
        keyhole.KeyObjectDefinition = keyDefinition;

        Board.Instance.EmptyCells.Remove(keyhole);
        Board.Instance.EmptyLivingCells.Remove(keyhole);

        if (keyDefinition == null)
        {
            return null;
        }
        DrawnObject keyObject = keyDefinition.CreateInMetaCell(metaCell, true, false);
        if (keyObject != null)
        {
            keyObject.State = MatchStateID.Keyhole;
        }
        return keyObject;
    }
}
