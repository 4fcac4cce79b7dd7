namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// STRICT accepts only tests whose slug has a client implementation; WEAK accepts any test.
    /// </summary>
    public enum EnumTestImplPolicy
    {
        STRICT = 0,
        WEAK = 1
    }
}
