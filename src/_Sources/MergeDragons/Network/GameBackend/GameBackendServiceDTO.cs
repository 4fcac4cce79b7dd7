/*
 * Data objects for player profiles as exchanged in JSON: PlayerProfileRO carries identity and
 * display fields and nests a PlayerMetaProfileRO with progress stats. Each JsonProperty fixes the
 * camelCase wire name, so renaming a C# field does not change the JSON. Each class has a public
 * parameterless constructor a serializer can use and a constructor that fills fields directly.
 */
using Newtonsoft.Json;
using UnityEngine.Networking;

namespace BrataRen.MergeDragons {
	public class PlayerMetaProfileRO
	{
		[JsonProperty(PropertyName = "starCount")]
		public int StarCount;
		[JsonProperty(PropertyName = "dragonPower")]
		public int DragonPower;
		[JsonProperty(PropertyName = "score")]
		public int Score;
		[JsonProperty(PropertyName = "dragonsDiscovered")]
		public int DragonsDiscovered;
		[JsonProperty(PropertyName = "bestLevelID")]
		public string BestLevelId;

		public PlayerMetaProfileRO()
		{
			
		}

		public PlayerMetaProfileRO(int i_starCount, int i_dragonPower, int i_score, int i_dragonsDiscovered, string i_bestLevelId)
		{
			StarCount = i_starCount;
			DragonPower = i_dragonPower;
			Score = i_score;
			DragonsDiscovered = i_dragonsDiscovered;
			BestLevelId = i_bestLevelId;
		}
	}

	public class PlayerProfileRO
	{
		/// <summary>
		/// The wire name "ggProfileID" differs from the C# field name GGClientID, so search for
		/// both when tracing this value.
		/// </summary>
		[JsonProperty(PropertyName = "ggProfileID")]
		public string GGClientID;
		[JsonProperty(PropertyName = "playerTag")]
		public string PlayerTag;
		[JsonProperty(PropertyName = "profilePictureURL")]
		public string ProfilePictureURL;
		[JsonProperty(PropertyName = "playerName")]
		public string PlayerName;
		[JsonProperty(PropertyName = "campName")]
		public string CampName;
		[JsonProperty(PropertyName = "profileType")]
		public int ProfileType;
		/// <summary>
		/// Nested object, serialized as a JSON object inside the profile.
		/// </summary>
		[JsonProperty(PropertyName = "metaProfile")]
		public PlayerMetaProfileRO MetaProfile;

		public PlayerProfileRO()
		{
			
		}

		public PlayerProfileRO(string i_ggClientID, string i_playerTag, string i_profilePictureURL, string i_campName, int i_profileType, PlayerMetaProfileRO i_metaProfile)
		{
			GGClientID = i_ggClientID;
			PlayerTag = i_playerTag;
			ProfilePictureURL = i_profilePictureURL;
			CampName = i_campName;
			ProfileType = i_profileType;
			MetaProfile = i_metaProfile;
		}
	}
}
