public enum MapTileLayerID
{
    Ground = 0,
    Death = 1,
    Entities = 2,
    Fog = 3,
    Keys = 4,
}
