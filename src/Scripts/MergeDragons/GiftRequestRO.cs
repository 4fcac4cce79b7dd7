/*
 * Holds one gift request: a participant profile with a gift id, status, type and request key.
 * Newtonsoft JsonProperty attributes map each field to its camelCase JSON key.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BrataRen.MergeDragons;

namespace BrataRen.MergeDragons
{
	public class GiftRequestRO
	{
		[JsonProperty(PropertyName = "participantPlayerProfile")]
		public PlayerProfileRO ParticipantPlayerProfile;
		[JsonProperty(PropertyName = "giftID")]
		public string GiftID;
		[JsonProperty(PropertyName = "status")]
		public int Status;
		[JsonProperty(PropertyName = "type")]
		public int Type;
		[JsonProperty(PropertyName = "requestKey")]
		public string RequestKey;
		
		/// <summary>
		/// Copies each argument into its field unchanged, without checks.
		/// </summary>
		public GiftRequestRO(PlayerProfileRO i_participantPlayerProfile, string i_giftID, int i_status, int i_type, string i_requestKey)
		{
			ParticipantPlayerProfile = i_participantPlayerProfile;
			GiftID = i_giftID;
			Status = i_status;
			Type = i_type;
			RequestKey = i_requestKey;
		}
	}	
}
