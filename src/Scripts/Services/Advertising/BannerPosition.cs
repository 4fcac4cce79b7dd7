namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Where the banner sits on the screen.
    /// </summary>
    public enum BannerPosition
    {
        TopLeft,
        TopCenter,
        TopRight,
        Centered,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
