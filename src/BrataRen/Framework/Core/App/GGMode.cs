namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// How the app runs: PRODUCTION for players, DEVELOPMENT for the studio's builds.
    /// </summary>
    public enum GGMode
    {
        PRODUCTION = 0,
        DEVELOPMENT = 1
    }
}
