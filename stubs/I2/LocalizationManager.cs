// Stand-in for I2 Localization's LocalizationManager (namespace I2.Loc). The language source asset of
// the real plug-in is replaced by a plain CSV file, Resources/I2Languages.csv, loaded on first use
// through Resources.Load<TextAsset>("I2Languages"). The current language is remembered in PlayerPrefs
// under "I2 Language"; changing it re-localises every active Localize.
using System.Collections.Generic;
using System.Text;
using Stubs;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        // I2Languages.csv: RFC 4180 CSV (fields with commas, quotes or line breaks are quoted, "" is a
        // quote). First row: "Key", then one column per language, headed "Name [code]", e.g.
        // "English [en]". Each further row: the term, then its text in each language. The first
        // language is the default. Parameters are written {[NAME]} inside the text.
        static List<string> languages;
        static List<string> codes;
        static Dictionary<string, string[]> terms;
        static int current;

        static LocalizationManager() { Engine.OnReset += () => languages = null; }

        static void Load()
        {
            if (languages != null)
                return;
            languages = new List<string>();
            codes = new List<string>();
            terms = new Dictionary<string, string[]>();
            current = 0;
            TextAsset source = Resources.Load<TextAsset>("I2Languages");
            List<List<string>> rows = ParseCsv(source != null ? source.text : "");
            if (rows.Count == 0)
                return;
            for (int i = 1; i < rows[0].Count; i++)
            {
                string header = rows[0][i].Trim();
                int open = header.IndexOf('[');
                int close = header.IndexOf(']');
                languages.Add(open >= 0 ? header.Substring(0, open).Trim() : header);
                codes.Add(open >= 0 && close > open ? header.Substring(open + 1, close - open - 1).Trim() : "");
            }
            for (int r = 1; r < rows.Count; r++)
            {
                if (rows[r].Count == 0 || rows[r][0] == "")
                    continue;
                string[] texts = new string[languages.Count];
                for (int i = 0; i < texts.Length; i++)
                    texts[i] = i + 1 < rows[r].Count ? rows[r][i + 1] : "";
                terms[rows[r][0]] = texts;
            }
            int saved = Find(PlayerPrefs.GetString("I2 Language", ""), true);
            if (saved >= 0)
                current = saved;
        }

        static List<List<string>> ParseCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                }
                else if (c == '"')
                    quoted = any = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    any = true;
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    if (any || field.Length > 0)
                        row.Add(field.ToString());
                    rows.Add(row);
                    row = new List<string>();
                    field.Clear();
                    any = false;
                }
                else
                {
                    field.Append(c);
                    any = true;
                }
            }
            if (any || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>Index of a known language; with allowDiscardingRegion, "English (Canada)" finds
        /// "English".</summary>
        static int Find(string language, bool allowDiscardingRegion)
        {
            if (string.IsNullOrEmpty(language))
                return -1;
            int i = languages.IndexOf(language);
            if (i >= 0 || !allowDiscardingRegion)
                return i;
            return languages.FindIndex(l => WithoutRegion(l) == WithoutRegion(language));
        }

        static string WithoutRegion(string language)
        {
            int i = language.IndexOf('(');
            return (i >= 0 ? language.Substring(0, i) : language).Trim();
        }

        /// <summary>The current language's text for the term; null when the term is unknown.</summary>
        public static string GetTranslation(string Term)
        {
            Load();
            string[] texts;
            if (string.IsNullOrEmpty(Term) || !terms.TryGetValue(Term, out texts) || current >= texts.Length)
                return null;
            return texts[current];
        }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return current < languages.Count ? languages[current] : "";
            }
            set
            {
                Load();
                int i = Find(value, true);
                if (i < 0 || i == current)
                    return;
                current = i;
                PlayerPrefs.SetString("I2 Language", languages[i]);
                PlayerPrefs.Save();
                foreach (Localize l in Object.FindObjectsOfType<Localize>())
                    if (l.isActiveAndEnabled)
                        l.OnLocalize(true);
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                Load();
                return current < codes.Count ? codes[current] : "";
            }
        }

        /// <summary>True if the language is in the source. Initialize and SkipDisabled change nothing
        /// here: the CSV is loaded on first use and has no disabled languages.</summary>
        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            Load();
            return Find(Language, AllowDiscartingRegion) >= 0;
        }
    }
}
