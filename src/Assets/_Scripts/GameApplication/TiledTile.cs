using System.Collections.Generic;
using UnityEngine;

/// One tile of a layer of a Tiled map (the level's map file): the prefab it places and its properties.
public class TiledTile
{
    public string PrefabName;
}
