// Stand-in for the namespace AppAdvisory.Analytics (an analytics plugin), which Component_NGUI_BringHomeMenu imports
// without calling anything in it: one empty marker type so that the namespace exists.
namespace AppAdvisory.Analytics
{
    public static class AppAdvisoryAnalyticsMarker { }
}
