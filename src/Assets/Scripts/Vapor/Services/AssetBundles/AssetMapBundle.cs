namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// One bundle's entry in the asset map, as deserialized from the map JSON.
    /// </summary>
    public class AssetMapBundle
    {
        public string name;
        
        // individual bundle version
        public uint version;
        
        // bundle crc
        public uint crc;
    
        // size in bytes of the bundle
        public ulong bytes;
    
        // names of all assets within the bundle
        public string[] assets;

        // bundle names that this bundle depends on
        public string[] deps;
    }
}
