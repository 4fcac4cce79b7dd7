/*
 * Request body that is serialized to JSON under the lowercase names fromNetwork and uids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.ID
{
	public class ZIDRequestData
	{
		[JsonProperty(PropertyName="fromNetwork")]
		public int FromNetwork;
		
		[JsonProperty(PropertyName="uids")]
		public List<string> UserIds;
	}
}
