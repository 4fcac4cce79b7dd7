namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// Puts the user into the A/B test the server assigns, keeps it across launches and tells whether the boot flow is done.
    /// </summary>
    public interface IABTestService : IService
    {
        ABTestInstanceData GetRegisteredTest();
        bool IsInABTest();
        bool IsABTestLoaded();
        bool IsABTestLoading();
        bool ForceToExitCurrentTest();
    }
}
