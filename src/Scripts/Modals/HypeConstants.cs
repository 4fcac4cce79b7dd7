using BrataRen.MergeDragons;

/// <summary>
/// Texts of the hype popup (Modal_Hype). They are remote settings ("hypePopupTitle_de", ...), like the popup's
/// show counters; a language without its own text falls back to the English one, then to the built-in English text.
/// </summary>
public static class HypeConstants
{
    private const string k_titleKey = "hypePopupTitle";
    private const string k_descKey = "hypePopupDesc";
    private const string k_confirmKey = "hypePopupConfirm";

    private const string k_defaultTitle = "Something big is coming!";
    private const string k_defaultDesc = "Stay tuned: new dragons and new lands are on their way to your camp.";
    private const string k_defaultConfirm = "OK";

    public static string GetTitle(string languageCode)
    {
        return GetText(k_titleKey, languageCode, k_defaultTitle);
    }

    public static string GetDesc(string languageCode)
    {
        return GetText(k_descKey, languageCode, k_defaultDesc);
    }

    public static string GetConfirm(string languageCode)
    {
        return GetText(k_confirmKey, languageCode, k_defaultConfirm);
    }

    private static string GetText(string key, string languageCode, string fallback)
    {
        var db = GGServices.GetDB();
        if (db == null)
        {
            return fallback;
        }
        string english = db.GetString(key + "_en", fallback);
        if (string.IsNullOrEmpty(languageCode))
        {
            return english;
        }
        string code = languageCode.ToLowerInvariant();
        int dash = code.IndexOf('-');
        if (dash > 0)
        {
            code = code.Substring(0, dash);
        }
        return db.GetString(key + "_" + code, english);
    }
}
