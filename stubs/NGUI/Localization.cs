// Stand-in for NGUI's Localization: the chosen language and the languages known from the header row of the
// CSV text asset "Localization" in Resources (first row: KEY and the language names).
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static bool s_Loaded;
    static string[] s_Languages;
    static string s_Language;

    /// <summary>The names of the languages that the table holds (null where there is no table).</summary>
    public static string[] knownLanguages { get { Load(); return s_Languages; } }

    /// <summary>The chosen language; saved in PlayerPrefs under "Language". Setting it tells every script (OnLocalize).</summary>
    public static string language
    {
        get
        {
            if (s_Language == null)
            {
                Load();
                s_Language = PlayerPrefs.GetString("Language", s_Languages != null && s_Languages.Length > 0 ? s_Languages[0] : "English");
            }
            return s_Language;
        }
        set
        {
            if (value == language) return;
            s_Language = value;
            PlayerPrefs.SetString("Language", value);
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) go.SendMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        }
    }

    static void Load()
    {
        if (s_Loaded) return;
        s_Loaded = true;
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null) return;
        string[] lines = asset.text.Replace("\r\n", "\n").Split('\n');
        if (lines.Length == 0) return;
        string[] header = SplitCsv(lines[0]);
        s_Languages = new string[System.Math.Max(0, header.Length - 1)];
        System.Array.Copy(header, 1, s_Languages, 0, s_Languages.Length);
    }

    static string[] SplitCsv(string line)
    {
        var cols = new List<string>();
        var cur = new System.Text.StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { cur.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else cur.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { cols.Add(cur.ToString()); cur.Clear(); }
            else cur.Append(c);
        }
        cols.Add(cur.ToString());
        return cols.ToArray();
    }
}
