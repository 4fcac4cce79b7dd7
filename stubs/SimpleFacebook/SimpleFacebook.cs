// Stand-in for the namespace SimpleFacebook (a Facebook helper plugin), which ScoreImplementation imports without
// calling anything in it: one empty marker type so that the namespace exists.
namespace SimpleFacebook
{
    public static class SimpleFacebookMarker { }
}
