/*
 * Pairs a save string with its metadata JSON under the save_data and save_metadata keys.
 * GetMetadata deserializes the metadata, and falls back to a default GameMetadata when the text is
 * null or empty or fails to parse.
 */
using BrataRen.MergeDragons.BrataRen.LevelData;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons.DebugTools
{
    public struct GameData
    {
        
        [JsonProperty("save_data")]
        public string save;
        [JsonProperty("save_metadata")]
        public string metadata;

        public GameMetadata GetMetadata()
        {
            if(string.IsNullOrEmpty(metadata))
            {
                return default(GameMetadata);
            }

            try
            {
                return JsonConvert.DeserializeObject<GameMetadata>(metadata);
            }
            catch
            {
                return default(GameMetadata);
            }
        }
    }
}
