// Stand-in for I2 Localization's LocalizationManager: the term table is src/Resources/I2Languages.csv
// (first column the term "Category/Name", then one column per language headed "Name [code]").
// A term missing from the table, or a cell left empty, falls back to the first language, then to the key
// (GetTermTranslation: to an empty text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    public static class LocalizationManager
    {
        public const string TermTableResource = "I2Languages";

        static List<string> s_Languages;
        static List<string> s_Codes;
        static Dictionary<string, string[]> s_Terms;
        static int s_Current;

        /// <summary>Raised after the current language changes.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get { InitializeIfNeeded(); return s_Languages.Count > 0 ? s_Languages[s_Current] : "English"; }
            set { InitializeIfNeeded(); SetLanguage(s_Languages.FindIndex(l => string.Equals(l, value, StringComparison.OrdinalIgnoreCase))); }
        }

        public static string CurrentLanguageCode
        {
            get { InitializeIfNeeded(); return s_Codes.Count > 0 ? s_Codes[s_Current] : "en"; }
            set { InitializeIfNeeded(); SetLanguage(s_Codes.FindIndex(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase))); }
        }

        public static List<string> GetAllLanguages() { InitializeIfNeeded(); return new List<string>(s_Languages); }
        public static List<string> GetAllLanguagesCode() { InitializeIfNeeded(); return new List<string>(s_Codes); }

        public static string GetLanguageCode(string language)
        {
            InitializeIfNeeded();
            int i = s_Languages.FindIndex(l => string.Equals(l, language, StringComparison.OrdinalIgnoreCase));
            return i < 0 ? null : s_Codes[i];
        }

        /// <summary>The term's text in the current language; the term itself where the table lacks it.</summary>
        public static string GetTranslation(string Term)
        {
            string text;
            return TryGetTranslation(Term, out text) ? text : Term;
        }

        /// <summary>The term's text in the current language; empty where the table lacks it (its callers then fall back).</summary>
        public static string GetTermTranslation(string Term)
        {
            string text;
            return TryGetTranslation(Term, out text) ? text : string.Empty;
        }

        public static bool TryGetTranslation(string Term, out string Translation)
        {
            InitializeIfNeeded();
            Translation = null;
            string[] row;
            if (string.IsNullOrEmpty(Term) || !s_Terms.TryGetValue(Term, out row)) return false;
            Translation = !string.IsNullOrEmpty(row[s_Current]) ? row[s_Current] : row[0];
            return !string.IsNullOrEmpty(Translation);
        }

        /// <summary>Reads the term table again (for tests that change it).</summary>
        public static void InitializeIfNeeded()
        {
            if (s_Terms != null) return;
            s_Languages = new List<string>();
            s_Codes = new List<string>();
            s_Terms = new Dictionary<string, string[]>();
            TextAsset table = Resources.Load<TextAsset>(TermTableResource);
            if (table == null) return;
            List<List<string>> rows = ReadCsv(table.text);
            if (rows.Count == 0) return;
            foreach (string header in rows[0].Skip(1))
            {
                int open = header.IndexOf('['), close = header.IndexOf(']');
                s_Languages.Add((open > 0 ? header.Substring(0, open) : header).Trim());
                s_Codes.Add(open >= 0 && close > open ? header.Substring(open + 1, close - open - 1).Trim() : header.Trim());
            }
            foreach (List<string> row in rows.Skip(1))
            {
                if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
                var cells = new string[s_Languages.Count];
                for (int i = 0; i < cells.Length; i++) cells[i] = i + 1 < row.Count ? row[i + 1] : "";
                s_Terms[row[0]] = cells;
            }
        }

        static void SetLanguage(int index)
        {
            if (index < 0 || index == s_Current) return;
            s_Current = index;
            if (OnLocalizeEvent != null) OnLocalizeEvent();
            foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
        }

        static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
