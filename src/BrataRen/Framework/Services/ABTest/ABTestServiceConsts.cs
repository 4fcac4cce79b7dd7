namespace BrataRen.Framework.Services.ABTest
{
    using Context;

    internal static class ABTestServiceConsts
    {
        public const string CONTEXT = "ctx/abservice";

        /// <summary>
        /// The service's settings, read from the "ctx/abservice" context.
        /// </summary>
        public static class Config
        {
            public static bool FORCE_DISABLE
            {
                get { return Context.GetInstance().GetData(CONTEXT, "forcedisable") is bool disable && disable; }
            }

            public static long CALL_REGISTER_TIME_RATE_LIMIT_SECONDS
            {
                get { return Context.GetInstance().GetData(CONTEXT, "registertestcalltimelimit") is long limit ? limit : 43200L; }
            }

            public static EnumTestImplPolicy TEST_IMPLEMENTATION_POLICY
            {
                get { return Context.GetInstance().GetData(CONTEXT, "testimplpolicy") is EnumTestImplPolicy policy ? policy : EnumTestImplPolicy.WEAK; }
            }
        }

        public delegate void InternalRegisterSuccessHandler(RegisterResponse i_response, string i_rawMessage);
        public delegate void InternalRegisterErrorHandler(ErrorResponse i_response, string i_rawMessage);
        public delegate void InternalGetTestStatusSuccessHandler(GetTestStatusResponse i_response, string i_rawMessage);
        public delegate void InternalGetTestStatusErrorHandler(ErrorResponse i_response, string i_rawMessage);
        public delegate void InternalNotifyStatusSuccessHandler(NotifyStatusResponse i_response, string i_rawMessage);
        public delegate void InternalNotifyStatusErrorHandler(ErrorResponse i_response, string i_rawMessage);
    }
}
