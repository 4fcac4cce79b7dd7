// Stand-in for the namespaces com.mopub.common, com.mopub.common.GoogleEEA (MoPub SDK for Unity) and
// com.adjust.sdk.mopub (Adjust's MoPub revenue plugin), which MoPubAdapter imports without calling anything
// in them: each holds one empty marker type so that the namespace exists.
namespace com.mopub.common.GoogleEEA
{
    public static class GoogleEEAMarker { }
}

namespace com.adjust.sdk.mopub
{
    public static class AdjustMoPubMarker { }
}
