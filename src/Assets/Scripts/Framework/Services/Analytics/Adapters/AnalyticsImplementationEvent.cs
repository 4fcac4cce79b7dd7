/*
 * A generic message passed between analytics adapters; receivers check the type string before
 * downcasting to a concrete event class.
 */
namespace BrataRen.Framework.Services.Analytics
{
    public class AnalyticsImplementationEvent
    {
        public string type { get; internal set; }
        public object data { get; internal set; }

        public AnalyticsImplementationEvent(string type, object data)
        {
            this.type = type;
            this.data = data;
        }
    }
}
