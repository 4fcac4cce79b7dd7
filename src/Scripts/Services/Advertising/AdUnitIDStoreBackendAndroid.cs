/*
 * Android backend that reports a fixed tablet diagonal limit of 6.0 and tags its log lines with
 * its own name.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public class AdUnitIDStoreBackendAndroid : AdUnitIDStoreBackendAbstract
    {
        private const float tabletDiagonalInchesLimit = 6.0f;

        protected override string TAG
        {
            get
            {
                return "[AdUnitIDStoreBackendAndroid]";
            }
        }

        public AdUnitIDStoreBackendAndroid(bool testMode = false)
            : base(testMode)
        {
        }


        /// <summary>
        /// Returns the constant as it is; nothing in the base class reads this value.
        /// </summary>
        public override float GetTabletDiagonalInchesLimitRatio()
        {
            return tabletDiagonalInchesLimit;
        }
    }
}
