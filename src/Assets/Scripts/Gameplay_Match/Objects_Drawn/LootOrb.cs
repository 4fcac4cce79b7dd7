using System.Collections.Generic;
using UnityEngine;

/// A bubble on the board that holds loot (a custom loot bundle of prefabs and saved objects). Objects that find
/// no free cell are shoved into one; tapping it lets the loot out onto free cells, and it pops when empty.
public class LootOrb : DrawnObject
{
    public const string k_lootOrbPrefabName = "Loot_Orb";

    private SpriteRenderer m_treasureSprite;

    static LootOrb CreateEmpty()
    {
        DrawnObject created = DrawnObject.Create( k_lootOrbPrefabName );
        if( created == null )
        {
            return null;
        }
        LootOrb orb = created as LootOrb ?? created.GetComponent<LootOrb>();
        if( orb == null ) orb = created.gameObject.AddComponent<LootOrb>();
        if( orb != created )
        {
            orb.Definition = created.Definition;
        }
        orb.CustomLootBundle = new LootBundle();
        return orb;
    }

    public static LootOrb Create( string prefabName )
    {
        LootOrb orb = CreateEmpty();
        if( orb != null ) orb.AddTreasure( prefabName );
        return orb;
    }

    public static LootOrb Create( LootBundle bundle )
    {
        LootOrb orb = CreateEmpty();
        if( orb != null ) orb.CustomLootBundle = bundle;
        return orb;
    }

    public static LootOrb Create( LootTable table, int count )
    {
        LootOrb orb = CreateEmpty();
        if( orb != null ) orb.CustomLootBundle.AddLoot( table, count );
        return orb;
    }

    public static LootOrb Create( List<SaveData_DrawnObject> savedObjects )
    {
        LootOrb orb = CreateEmpty();
        if( orb != null )
        {
            foreach( SaveData_DrawnObject saved in savedObjects ) orb.CustomLootBundle.AddLoot( saved );
        }
        return orb;
    }

    /// Puts an existing object into a new orb at its place (the caller destroys the object).
    public static LootOrb CreateFromInstance( DrawnObject obj )
    {
        if( obj == null || obj.Definition == null )
        {
            return null;
        }
        LootOrb orb = CreateEmpty();
        if( orb == null )
        {
            return null;
        }
        orb.CustomLootBundle.AddLoot( obj.GetSaveDataObject() );
        orb.SetRootPosition( obj.X, obj.Y );
        return orb;
    }

    public void AddTreasure( string prefabName )
    {
        CustomLootBundle.AddLoot( prefabName );
    }

    /// Shows the (first) treasure inside the bubble.
    public void SetTreasureSprite( SpriteRenderer treasure )
    {
        m_treasureSprite = treasure;
        SpriteRenderer inside = LocalPositionAnimTarget.GetComponentInChildren<SpriteRenderer>();
        if( inside != null && treasure != null )
        {
            inside.sprite = treasure.sprite;
        }
    }

    public override void Tapped()
    {
        if( CustomLootBundle == null || !CustomLootBundle.HasLoot )
        {
            DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
            return;
        }
        while( CustomLootBundle.HasLoot )
        {
            DrawnObject dropped = CustomLootBundle.TryDrop_CheckFreeCells();
            if( dropped == null )
            {
                break; // board full: the rest stays in the orb
            }
            dropped.SetRootPosition( X, Y );
            Globals.SwoopDropToFreeMetaCell( dropped );
        }
        if( !CustomLootBundle.HasLoot )
        {
            DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
        }
    }
}
