namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// Settings of the Instogram (moderation) service.
    /// </summary>
    public static class InstogramServiceConsts
    {
        public static class Config
        {
            /// <summary>Time limit of one Instogram HTTP call, in seconds.</summary>
            public const float USER_HTTP_TIME_OUT_LIMIT_SECOND = 15f;

            /// <summary>Shared secret of the request and response header hashes (the studio's shared_s from the Context).</summary>
            public static string SECRET_KEY
            {
                get { return Context.Context.GetInstance().GetData("ctx/common", "shared_s") as string; }
            }

            /// <summary>The reasons offered to a player reporting another (ids; their texts are localized by the game).</summary>
            public static readonly string[] REPORT_REASON_IDS = { "offensive_name", "offensive_picture", "cheating", "harassment", "other" };
        }
    }
}
