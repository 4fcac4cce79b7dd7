/*
 * Base for test implementations. It fixes the test slug once at construction, and subclasses react
 * to a successful registration and to leaving a test by key.
 */
namespace BrataRen.Framework.Services.ABTest
{
    /// <summary>
    /// Abstract version of ITestImpl interface
    /// </summary>
    public abstract class AbstractTestImpl : ITestImpl
    {
        // Properties ---------------------------------------------------------
        public string TestSlug { get; private set; }

        // Constructor --------------------------------------------------------
        private AbstractTestImpl() { }

        /// <summary>
        /// The parameterless constructor is private, so every subclass must chain here and supply a
        /// slug. The slug cannot be changed afterwards.
        /// </summary>
        protected AbstractTestImpl(string i_testSlug)
        {
            this.TestSlug = i_testSlug;
        }

        // Public abstract methods ------------------------------------------
        public abstract void RegisterSuccessHandler(ABTestInstanceData i_testInstanceData);
        public abstract void ExitTestHandler(string i_testKey);
    }
}
