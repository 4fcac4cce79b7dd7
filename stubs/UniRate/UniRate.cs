// Stand-in for UniRate (the app rating prompt plugin). No store page or native dialog: it counts uses and keeps the
// rated / declined / remind state in PlayerPrefs as the plugin does, decides ShouldPromptForRating from them,
// records each prompt shown (PromptsShown) and opens the rate page through Application.OpenURL. The dialog's
// answers come back as the messages UniRateUserWantToRate, UniRateUserDeclinedPrompt and UniRateUserWantRemind.
using System;
using UnityEngine;

public class UniRate : MonoBehaviour
{
    public enum Error
    {
        BundleIdDoesNotMatchAppStore,
        AppNotFoundOnAppStore,
        NotTheLatestVersion,
        NetworkError,
        AppStoreIDNotFound
    }

    public delegate void OnUniRateFaildDelegate(Error error);
    public event OnUniRateFaildDelegate OnUniRateFaild;

    const string KEY_USES = "UniRateUseCount";
    const string KEY_FIRST_USED = "UniRateFirstUsed";
    const string KEY_RATED = "UniRateRatedVersion";
    const string KEY_DECLINED = "UniRateDeclinedVersion";
    const string KEY_LAST_REMINDED = "UniRateLastReminded";

    public int usesUntilPrompt = 10;
    public float daysUntilPrompt = 3f;
    public float remindPeriod = 1f;
    public string ratingURL = "market://details?id=" + Application.identifier;
    public int PromptsShown { get; private set; }

    static UniRate s_Instance;

    public static UniRate Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<UniRate>();
                if (s_Instance == null)
                {
                    var go = new GameObject("UniRateManager");
                    s_Instance = go.AddComponent<UniRate>();
                    DontDestroyOnLoad(go);
                }
            }
            return s_Instance;
        }
    }

    static double Now { get { return (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; } }

    void Awake()
    {
        if (PlayerPrefs.GetString(KEY_FIRST_USED, "").Length == 0) PlayerPrefs.SetString(KEY_FIRST_USED, Now.ToString("R"));
        PlayerPrefs.SetInt(KEY_USES, PlayerPrefs.GetInt(KEY_USES, 0) + 1);
        PlayerPrefs.Save();
    }

    static double Stored(string key) { double v; return double.TryParse(PlayerPrefs.GetString(key, ""), out v) ? v : 0; }

    public bool ShouldPromptForRating()
    {
        string version = Application.version;
        if (PlayerPrefs.GetString(KEY_RATED, "") == version || PlayerPrefs.GetString(KEY_DECLINED, "") == version) return false;
        if (PlayerPrefs.GetInt(KEY_USES, 0) < usesUntilPrompt) return false;
        if (Now - Stored(KEY_FIRST_USED) < daysUntilPrompt * 86400) return false;
        double reminded = Stored(KEY_LAST_REMINDED);
        return reminded == 0 || Now - reminded >= remindPeriod * 86400;
    }

    public void PromptIfNetworkAvailable()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnUniRateFaild?.Invoke(Error.NetworkError);
            return;
        }
        PromptsShown++;
        Debug.Log("[UniRate stand-in] rating prompt shown");
    }

    public void OpenRatePage()
    {
        PlayerPrefs.SetString(KEY_RATED, Application.version);
        PlayerPrefs.Save();
        Application.OpenURL(ratingURL);
    }

    public void Reset()
    {
        foreach (string key in new[] { KEY_USES, KEY_FIRST_USED, KEY_RATED, KEY_DECLINED, KEY_LAST_REMINDED }) PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    // Answers of the rating dialog, sent by name (SendMessage)
    void UniRateUserWantToRate() { OpenRatePage(); }

    void UniRateUserDeclinedPrompt()
    {
        PlayerPrefs.SetString(KEY_DECLINED, Application.version);
        PlayerPrefs.Save();
    }

    void UniRateUserWantRemind()
    {
        PlayerPrefs.SetString(KEY_LAST_REMINDED, Now.ToString("R"));
        PlayerPrefs.Save();
    }
}
