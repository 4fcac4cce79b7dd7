using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// A report reason: its id, its category and the free text the reporter wrote.
    /// </summary>
    public class ReportReason
    {
        [JsonProperty(PropertyName = "id")]
        public string id;

        [JsonProperty(PropertyName = "category")]
        public string category;

        [JsonProperty(PropertyName = "detail")]
        public string detail;

        public ReportReason() { }

        public ReportReason(string i_id, string i_category, string i_detail = null)
        {
            id = i_id;
            category = i_category;
            detail = i_detail;
        }
    }
}
