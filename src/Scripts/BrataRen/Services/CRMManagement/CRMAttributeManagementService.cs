using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// The player's CRM attributes (key/value), kept on the device for the CRM requests.
	/// </summary>
	public class CRMAttributeManagementService : ICRMAttributeManagementService
	{
		private const string PREF_ATTRIBUTES = "crm_attributes";

		private Dictionary<string, string> attributes = new Dictionary<string, string>();

		public void Awake()
		{
			string json = PlayerPrefs.GetString(PREF_ATTRIBUTES, null);
			if (!string.IsNullOrEmpty(json))
			{
				attributes = JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
			}
		}

		public void Start()
		{
		}

		public void Destroy()
		{
		}

		public void SetAttribute(string key, string value)
		{
			if (string.IsNullOrEmpty(key))
			{
				return;
			}
			attributes[key] = value;
			PlayerPrefs.SetString(PREF_ATTRIBUTES, JsonConvert.SerializeObject(attributes));
			PlayerPrefs.Save();
		}
	}
}
