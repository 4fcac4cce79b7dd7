/*
 * Fetches a live event for one experiment id from the EOS assignments service in two steps.
 * RequestEvent first gets a player id, then asks for the event key and variant unless a key is
 * already cached, and then asks the event-data experiment for the event JSON using that key. The
 * key and both variants are stored in PlayerPrefs under names built from id, while the JSON is
 * kept only in memory. The two request-id fields mark a call in flight so another RequestEvent is
 * ignored meanwhile; a response that fails to parse clears the cached values, and the failure
 * paths that reach the caller pass it null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Services.ID;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class GGEventApi
	{
		/// <summary>
		/// Cached event key; when it is non-empty RequestEvent skips the key request and goes
		/// straight to the data request. Each set saves PlayerPrefs at once.
		/// </summary>
		public string eventId
		{
			get { return PlayerPrefs.GetString("eos_" + id + "_event_id", null); }
			private set
			{
				PlayerPrefs.SetString("eos_" + id + "_event_id", value);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Held only in memory, so it is null after a restart until a data request succeeds again.
		/// </summary>
		public string eventData { get; private set; }

		public string eventVariantKey
		{
			get { return PlayerPrefs.GetString("eos_" + id + "_event_variant", null); }
			private set
			{
				PlayerPrefs.SetString("eos_" + id + "_event_variant", value);
				PlayerPrefs.Save();
			}
		}

		public string dataVariantKey
		{
			get { return PlayerPrefs.GetString("eos_" + id + "_data_variant", null); }
			private set
			{
				PlayerPrefs.SetString("eos_" + id + "_data_variant", value);
				PlayerPrefs.Save();
			}
		}
		
		public readonly string id;
		/// <summary>
		/// Set while a request is in flight and compared with the id echoed back, so responses to
		/// other requests are ignored.
		/// </summary>
		private string eventRequestId;
		private string dataRequestId;

		private IZIDService _zid;
		private WellezoEOSAdapter _eos;
		
		private const string ERROR_CODE_NO_EVENT = "NO_EVENT";
		private struct EventKeyResponse
		{
			public string errorCode;
			public string variant;
			public string key;
		}

		private struct EventDataResponse
		{
			public string errorCode;
			public string variant;
			public string json;
		}

		public GGEventApi(WellezoEOSAdapter eos, IZIDService zid, string id)
		{
			this.id = id;
			_eos = eos;
			_zid = zid;
		}

		/// <summary>
		/// Run when a response fails to parse, so the next RequestEvent starts again from the key
		/// request.
		/// </summary>
		public void ClearCache()
		{
			eventVariantKey = null;
			dataVariantKey = null;
			eventData = null;
			eventId = null;
		}

		public void RequestEvent(Dictionary<string, object> attributes, Action<string> callback)
		{
			if( !string.IsNullOrEmpty(eventRequestId) || !string.IsNullOrEmpty(dataRequestId))
			{
				return;
			}

			_zid.GetZID(
				(string zid) =>
				{
					if(string.IsNullOrEmpty(eventId))
					{
						RequestEventKey(zid, attributes, callback);
					}
					else
					{
						RequestEventData(zid, eventId, eventVariantKey, attributes, callback);	
					}
				},
				() =>
				{
					LogException("zid retrieval failed");
					callback?.Invoke(null);
				});
		}

		public string GetEnvironment()
		{
			return _eos.GetCurrentEnvironment();
		}

		private void RequestEventKey(string zid, Dictionary<string, object> attributes, Action<string> callback)
		{
			eventRequestId = GenerateRequestId(id);

			// This same dictionary is passed on to RequestEventData, which writes keys into it, so
			// a caller-supplied dictionary is modified.
			var attrs = attributes ?? new Dictionary<string, object>();
			var eosRequest = new EOSGetAssignmetsRequest()
			{
				Attributes = attrs,
				Assignments = new List<Dictionary<string, object>>()
				{
					new Dictionary<string, object>() { { "experiment", id }}
				}
			};
			
			_eos.GetAssignments(
				eventRequestId,
				zid,
				eosRequest,
				(id, response, rawResponse) =>
				{
					// Here id is the lambda parameter, the request id returned by the service,
					// which hides the id field.
					if(eventRequestId != id)
					{
						LogException("got incorrect request id back");
						return;
					}
					// Cleared before parsing; on success RequestEventData at once sets
					// dataRequestId, so the in-flight guard stays closed until the data request
					// finishes.
					eventRequestId = null;
					var result = ParseEventKey(response);
					if(string.IsNullOrEmpty(result.errorCode))
					{
						eventId = result.key;
						eventVariantKey = result.variant;
						RequestEventData(zid, eventId, eventVariantKey, attrs, callback);
					}
					else
					{
						ClearCache();
						
						// NO_EVENT is an expected outcome and is not recorded as an exception.
						if(result.errorCode != ERROR_CODE_NO_EVENT)
						{
							LogException(result.errorCode ?? "");
						}
						callback?.Invoke(null);
					}
				},
				(id, error, rawResponse) =>
				{
					if(eventRequestId == id)
					{
						LogException($"{error.ErrorCode} - {error.ErrorMessage}");
						eventRequestId = null;
						callback?.Invoke(null);
					}
				});
		}

		private EventKeyResponse ParseEventKey(EOSGetAssignmentsResponse response)
		{
			// Takes the entry for the fixed main-event experiment name; SingleOrDefault throws if
			// more than one entry carries that name, and a missing response, list or entry yields
			// INVALID_RESPONSE.
			var data = response?.Data?.SingleOrDefault(r => r.Experiment == "md_main_event");
			if(data == null)
			{
				return new EventKeyResponse { errorCode = "INVALID_RESPONSE" };	
			}

			if(data.Error != null)
			{
				if(data.Error.Code == "PLATFORM_NOT_FOUND")
				{
					return new EventKeyResponse { errorCode = ERROR_CODE_NO_EVENT };
				}
				else
				{
					return new EventKeyResponse { errorCode = data.Error.Code };
				}
			}

			// Holdout and control variants mean the player gets no event, not an error.
			if(data.Variant == "holdout" || data.Variant == "control")
			{
				return new EventKeyResponse { errorCode = ERROR_CODE_NO_EVENT };
			}
			
			var key = data.Variables?.Data;
			if(string.IsNullOrEmpty(key))
			{
				return new EventKeyResponse { errorCode = "MISSING_DATA" };
			}

			return new EventKeyResponse
			{
				variant = data.Variant,
				key = key
			};
		}

		private void RequestEventData(string zid, string event_key, string event_variant, Dictionary<string, object> attributes, Action<string> callback)
		{
			dataRequestId = GenerateRequestId(event_key);

			var attrs = attributes ?? new Dictionary<string, object>();
			// Sends the key so the data experiment returns the matching event's JSON.
			attrs["request.custom.eventkey"] = event_key;
			
			// The variant is added only when present, different from the key and not already
			// supplied by the caller.
			if(!string.IsNullOrEmpty(event_variant) && event_variant != event_key && !attrs.ContainsKey("request.custom.abtest.variant"))
			{
				attrs["request.custom.abtest.variant"] = event_variant;
			}

			var request = new EOSGetAssignmetsRequest()
			{
				Attributes = attrs,
				Assignments = new List<Dictionary<string, object>>()
				{
					new Dictionary<string, object>() { { "experiment", "md_event_data" }}	
				}
			};

			_eos.GetAssignments(
				dataRequestId,
				zid,
				request,
				(responseId, response, rawResponse) =>
				{
					if(dataRequestId != responseId)
					{
						LogException("got incorrect request id back");
						return;
					}
					dataRequestId = null;
					var result = ParseEventDataResponse(response);
					if(string.IsNullOrEmpty(result.errorCode))
					{
						eventData = result.json;
						dataVariantKey = result.variant;
					}
					else
					{
						ClearCache();
						if(result.errorCode != ERROR_CODE_NO_EVENT)
						{
							LogException(result.errorCode ?? "");
						}
					}
					// Runs on both branches; after ClearCache eventData is null, so a failed parse
					// reaches the caller as null.
					callback?.Invoke(eventData);
				},
				(responseId, error, rawResponse) =>
				{
					if(dataRequestId == responseId)
					{
						LogException($"{error.ErrorCode} - {error.ErrorMessage}");
						dataRequestId = null;
						callback?.Invoke(null);
					}
				});
		}

		private EventDataResponse ParseEventDataResponse(EOSGetAssignmentsResponse response)
		{
			// Same rules as ParseEventKey, but for the event-data experiment, and the payload is
			// JSON rather than a key.
			var data = response?.Data?.SingleOrDefault(r => r.Experiment == "md_event_data");
			if(data == null)
			{
				return new EventDataResponse { errorCode = "INVALID_RESPONSE" };	
			}

			if(data.Error != null)
			{
				if(data.Error.Code == "PLATFORM_NOT_FOUND")
				{
					return new EventDataResponse { errorCode = ERROR_CODE_NO_EVENT };
				}
				else
				{
					return new EventDataResponse { errorCode = data.Error.Code };
				}
			}

			if(data.Variant == "holdout" || data.Variant == "control")
			{
				return new EventDataResponse { errorCode = ERROR_CODE_NO_EVENT };
			}
			
			var json = data.Variables?.Data;
			if(string.IsNullOrEmpty(json))
			{
				return new EventDataResponse { errorCode = "MISSING_DATA" };
			}

			return new EventDataResponse
			{
				variant = data.Variant,
				json = json
			};
		}

		private string GenerateRequestId(string key)
		{
			// The key itself is the request id, with null mapped to an empty string.
			return key ?? "";
		}

		/// <summary>
		/// Calls to Log are removed at compile time unless the ADHOC symbol is defined.
		/// </summary>
		[System.Diagnostics.Conditional("ADHOC")]
		private void Log(string msg)
		{
			Debug.Log($"[Event] {msg}");
		}

		private void LogException(string code)
		{
			// The code goes both into the exception message and into the eos_error property.
			Globals.RecordException("EosEventException", code, new Dictionary<string, string>()
			{
				{ "eos_error", code }
			});
		}
	}
}
