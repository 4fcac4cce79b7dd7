namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// What a version change record saw at launch; saved as a number.
    /// </summary>
    public enum EnumAction
    {
        NONE = 0,
        INSTALL = 1,
        UPGRADE = 2,
        DOWNGRADE = 3
    }
}
