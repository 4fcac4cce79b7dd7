// Stand-in for the namespace DG.Tweening (DOTween), which the game's files import without calling anything
// in it: one empty marker type so that the namespace exists.
namespace DG.Tweening
{
    public static class DOTween { }
}
