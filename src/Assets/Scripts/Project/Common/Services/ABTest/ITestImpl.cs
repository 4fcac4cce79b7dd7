namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// The client side of one A/B test, found by its slug: told when the user enters the test and when they leave it.
    /// </summary>
    public interface ITestImpl
    {
        string TestSlug { get; }
        void RegisterSuccessHandler(ABTestInstanceData i_testInstanceData);
        void ExitTestHandler(string i_testKey);
    }
}
