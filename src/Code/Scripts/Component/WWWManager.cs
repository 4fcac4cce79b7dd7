using BrataRen.MergeDragons;

/// <summary>
/// Values the game fetches from its web settings (the settings database): how many gems a watched reward video gives.
/// </summary>
public static class WWWManager
{
    public const string k_videoPremiumKey = "video_premium";
    public const int k_defaultVideoPremium = 1;

    public static int Video_Premium
    {
        get
        {
            var db = GGServices.GetDB();
            return db != null ? db.GetInt(k_videoPremiumKey, k_defaultVideoPremium) : k_defaultVideoPremium;
        }
    }
}
