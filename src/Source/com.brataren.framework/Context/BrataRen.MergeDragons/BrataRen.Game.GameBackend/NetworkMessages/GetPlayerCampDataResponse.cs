/*
 * Response body carrying a player's home and monster save data as raw strings mapped from JSON.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
	public class GetPlayerCampDataResponse : BaseMDGBSResponse
	{
    public GetPlayerCampDataResponse()
		{ }
      
		[JsonProperty(PropertyName = "playerHomeSaveData")]
		public string PlayerHomeSaveData;
      
		[JsonProperty(PropertyName = "playerMonstersSaveData")]
		public string PlayerMonstersSaveData;
	}
}
