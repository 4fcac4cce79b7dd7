/*
 * Holds the A/B test data records. ABTestConfigData keeps a register-call timestamp and a list of
 * test keys. ABTestInstanceData maps one test assignment to and from JSON using the camel-case
 * keys in its attributes, and can expose its variant payload as text or as a dictionary.
 * ABTestInstanceHistoryData is a flat record that pairs an instance's register details with leave
 * details supplied by the caller. Each type offers Clone so that callers can work on a copy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// Config data that needed for AB Test Manager - should be saved in local disk
    /// </summary>
    class ABTestConfigData
    {
        /// <summary>
        /// Stored as a long, unlike the timestamps in the other two types, which are kept as
        /// strings.
        /// </summary>
        [JsonProperty(PropertyName = "lastRegisterCalledTimestamp")]
        public long LastRegisterCalledTimestamp;

        /// <summary>
        /// Holds test keys; Clone below copies this list into a new one.
        /// </summary>
        [JsonProperty(PropertyName = "forcedExitButNotNotifiedTestKeyList")]
        public List<string> ForcedExitButNotNotifiedTestKeyList;

        /// <summary>
        /// Produces a copy whose key list is a separate List, so adding or removing keys on the
        /// copy leaves the original untouched.
        /// </summary>
        public ABTestConfigData Clone()
        {
            ABTestConfigData copy = new ABTestConfigData();

            copy.LastRegisterCalledTimestamp = this.LastRegisterCalledTimestamp;
            // The List<string> copy constructor throws ArgumentNullException when given null, so
            // Clone requires this list to be set, even if it is empty.
            copy.ForcedExitButNotNotifiedTestKeyList = new List<string>(this.ForcedExitButNotNotifiedTestKeyList);

            return copy;
        }

    }
    /// <summary>
    /// Data used to manipulated under the control of A/B Test SDK.
    /// </summary>
    public class ABTestInstanceData
    {
        [JsonProperty(PropertyName = "testKey")]
        public string TestKey;

        [JsonProperty(PropertyName = "variantKey")]
        public string VariantKey;

        [JsonProperty(PropertyName = "variantData")]
        public JObject VariantData;

        [JsonProperty(PropertyName = "testStatus")]
        public string TestStatus;

        [JsonProperty(PropertyName = "registerTimestamp")]
        public string RegisterTimestamp;

        [JsonProperty(PropertyName = "leaveTimestamp")]
        public string LeaveTimestamp;

        /// <summary>
        /// The JSON key is startDate while the field is named TestStartTimestamp, so search by the
        /// JSON key when matching payloads; the same holds for endDate below.
        /// </summary>
        [JsonProperty(PropertyName = "startDate")]
        public string TestStartTimestamp;

        [JsonProperty(PropertyName = "endDate")]
        public string TestEndTimestamp;

        [JsonProperty(PropertyName = "testInstanceStatus")]
        public string TestInstanceStatus;

        [JsonProperty(PropertyName = "registerAppVersion")]
        public string RegisterAppVersion;

        [JsonProperty(PropertyName = "registerBuildNumber")]
        public string RegisterBuildNumber;

        [JsonProperty(PropertyName = "testSlug")]
        public string TestSlug;

        [JsonIgnore]
        public string VariandDataAsStr
        { 
            // Returns the JSON text of the variant payload through JObject.ToString, or null when
            // no payload was set.
            get { return this.VariantData == null ? null : this.VariantData.ToString(); }
        }

        [JsonIgnore]
        public Dictionary<string, object> VariandDataAsDict
        {
            // Re-serializes and re-parses the payload on every access, so each read returns a new
            // dictionary. Nested objects and arrays come back as JObject or JArray values, not as
            // dictionaries. For example, {"a":1,"b":{"c":2}} yields a => 1 and b => a JObject.
            get { return this.VariantData == null ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(this.VariantData.ToString()); }
        }

        /// <summary>
        /// Constructor that takes test related variables.
        /// </summary>
        public ABTestInstanceData(
            string i_testKey,
            string i_variantKey,
            JObject i_variantData,
            string i_testStatus,
            string i_registerTimestamp,
            string i_leaveTimestamp,
            string i_testStartTimestamp,
            string i_testEndTimestamp,
            string i_testInstanceStatus,
            string i_registerAppVersion,
            string i_registerBuildNumber,
            string i_testSlug)
        {
            this.TestKey = i_testKey;
            this.VariantKey = i_variantKey;
            this.VariantData = i_variantData;
            this.TestStatus = i_testStatus;
            this.RegisterTimestamp = i_registerTimestamp;
            this.LeaveTimestamp = i_leaveTimestamp;
            this.TestEndTimestamp = i_testEndTimestamp;
            this.TestStartTimestamp = i_testStartTimestamp;
            this.TestInstanceStatus = i_testInstanceStatus;
            this.RegisterAppVersion = i_registerAppVersion;
            this.RegisterBuildNumber = i_registerBuildNumber;
            this.TestSlug = i_testSlug;
        }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        public ABTestInstanceData Clone()
        {
            // Every field except VariantData is an immutable string. The clone shares the same
            // JObject reference, so editing the payload through either instance changes both.
            return new ABTestInstanceData(
                this.TestKey,
                this.VariantKey,
                this.VariantData,
                this.TestStatus,
                this.RegisterTimestamp,
                this.LeaveTimestamp,
                this.TestStartTimestamp,
                this.TestEndTimestamp,
                this.TestInstanceStatus,
                this.RegisterAppVersion,
                this.RegisterBuildNumber,
                this.TestSlug);
        }
    }


    /// <summary>
    /// Copies register details from an instance and pairs them with leave details. It drops
    /// VariantData, the status fields and the test start and end dates.
    /// </summary>
    class ABTestInstanceHistoryData
    {
        public string TestKey;
        public string VariantKey;
        public string RegisterTimestamp;
        public string RegisterAppVersion;
        public string RegisterBuildNumber;
        public string LeaveTimestamp;
        public string LeaveAppVersion;
        public string LeaveBuildNumber;
        public string TestSlug;

        /// <summary>
        /// Leaves every field null.
        /// </summary>
        public ABTestInstanceHistoryData() { }
        public ABTestInstanceHistoryData(
            string i_testKey,
            string i_variantKey,
            string i_registerTimestamp,
            string i_registerAppVersion,
            string i_registerBuildNumber,
            string i_leaveTimestamp,
            string i_leaveAppVersion,
            string i_leaveBuildNumber,
            string i_testSlug
            )
        {
            this.TestKey = i_testKey;
            this.VariantKey = i_variantKey;
            this.RegisterTimestamp = i_registerTimestamp;
            this.RegisterAppVersion = i_registerAppVersion;
            this.RegisterBuildNumber = i_registerBuildNumber;
            this.LeaveTimestamp = i_leaveTimestamp;
            this.LeaveAppVersion = i_leaveAppVersion;
            this.LeaveBuildNumber = i_leaveBuildNumber;
            this.TestSlug = i_testSlug;
        }

        public ABTestInstanceHistoryData(
            ABTestInstanceData i_testInstance,
            string i_leaveTimstamp,
            string i_leaveAppVersion,
            string i_leaveBuildNumber
            )
        {
            // When the instance is null, every field stays null, including the leave values passed
            // in. Those values are only stored together with an instance.
            if (i_testInstance != null)
            {
                this.TestKey = i_testInstance.TestKey;
                this.VariantKey = i_testInstance.VariantKey;
                this.RegisterTimestamp = i_testInstance.RegisterTimestamp;
                this.RegisterAppVersion = i_testInstance.RegisterAppVersion;
                this.RegisterBuildNumber = i_testInstance.RegisterBuildNumber;
                // The leave timestamp, app version and build number come from the arguments, not
                // from the instance's own LeaveTimestamp.
                this.LeaveTimestamp = i_leaveTimstamp;
                this.LeaveAppVersion = i_leaveAppVersion;
                this.LeaveBuildNumber = i_leaveBuildNumber;
                this.TestSlug = i_testInstance.TestSlug;
            }
        }

        /// <summary>
        /// All fields are strings, so this field-by-field copy is fully independent of the
        /// original.
        /// </summary>
        public ABTestInstanceHistoryData Clone()
        {
            return new ABTestInstanceHistoryData(
                TestKey,
                VariantKey,
                RegisterTimestamp,
                RegisterAppVersion,
                RegisterBuildNumber,
                LeaveTimestamp,
                LeaveAppVersion,
                LeaveBuildNumber,
                TestSlug);
        }
    }
}
