/*
 * Request and response models for the IP check. CheckIPRequest carries only the IP, and
 * CheckIPResponse holds the mapped reply plus a derived client status. Both return an empty
 * validation string.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
	public class CheckIPRequest : GGRESTBaseResponse
	{
		public string IP;

		public CheckIPRequest(string i_ip)
		{
			this.IP = i_ip;
		}

		public override string CreateValidationString(string i_sharedS)
		{
			return string.Empty;
		}
	}

	public class CheckIPResponse : GGRESTBaseResponse
	{
		public bool ResponseStatus;
		public string Action;
		public string Reason;
		public string Detail;
		
		/// <summary>
		/// Maps Action: "screen" gives "enabled", "reject" gives "blocked", and any other non-empty
		/// value, "unknown" included, gives "error". Null or empty gives "enabled". JsonIgnore
		/// keeps this derived value out of serialized JSON.
		/// </summary>
		[JsonIgnore]
		public string ClientOFACStatus
		{
			get
			{
				if (!string.IsNullOrEmpty(this.Action))
				{
					switch (this.Action)
					{
						case "screen":
							return "enabled";
						case "reject":
							return "blocked";
						case "unknown":
							return "error";
						default:
							return "error";
					}
				}
				else
				{
					return "enabled";
				}
			}
		}

		public override bool Validate()
		{
			// Also requires a non-empty Action on top of the base checks.
			return base.Validate() && !string.IsNullOrEmpty(this.Action);
		}

		public override string CreateValidationString(string i_sharedS)
		{
			return string.Empty;
		}
	}
}
