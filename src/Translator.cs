using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns text tokens (e.g. "battle_round") into the player's language. The texts of a language are a
/// string table asset at Resources "Text/<language>" (e.g. Text/en); a token that is not in the
/// table comes back unchanged, so untranslated labels show their token. Lazily created singleton;
/// the table is read on first use.
/// </summary>
public class Translator
{
    /// <summary>
    /// One language's texts, and the font its labels use (a Resources path; empty keeps each
    /// label's own font).
    /// </summary>
    public class StringTable : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string token;
            public string text;
        }

        public string language;
        public string font;
        public Entry[] entries;
    }

    private const string k_TablePath = "Text/";
    private const string k_DefaultLanguage = "en";

    private static Translator s_Instance;

    private string mLanguage;
    private Dictionary<string, string> mTexts;
    private Font mFont;

    public static Translator Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new Translator();

            return s_Instance;
        }
    }

    /// <summary>
    /// The two letter code of the language in use ("en"); the privacy policy and licence pages are
    /// named after it.
    /// </summary>
    public string Language
    {
        get
        {
            Load();
            return mLanguage;
        }
    }

    public string Token(string localizeTerm)
    {
        if (string.IsNullOrEmpty(localizeTerm))
            return localizeTerm;

        Load();

        string text;
        if (mTexts.TryGetValue(localizeTerm, out text))
            return text;

        return localizeTerm;
    }

    /// <summary>
    /// The font of the language in use, null when labels keep their own.
    /// </summary>
    public Font GetFont()
    {
        Load();
        return mFont;
    }

    /// <summary>
    /// A label that shows the text of its key: it is translated at once.
    /// </summary>
    public void AddItem(ParserItem item)
    {
        if (item == null)
            return;

        if (!string.IsNullOrEmpty(item.mKey))
            item.SetText(Token(item.mKey));

        item.SetFont(GetFont());
    }

    /// <summary>
    /// Reads the table of the system language, falling back to English when the game has none.
    /// </summary>
    private void Load()
    {
        if (mTexts != null)
            return;

        mTexts = new Dictionary<string, string>();

        string language = PreciseLocale.GetLanguageID();
        int separator = language.IndexOf('_');
        if (separator > 0)
            language = language.Substring(0, separator);

        StringTable table = LoadTable(language);
        if (table == null)
        {
            language = k_DefaultLanguage;
            table = LoadTable(language);
        }

        mLanguage = language;

        if (table == null)
            return;

        if (table.entries != null)
        {
            for (int i = 0; i < table.entries.Length; i++)
            {
                StringTable.Entry entry = table.entries[i];
                if (entry != null && !string.IsNullOrEmpty(entry.token))
                    mTexts[entry.token] = entry.text ?? string.Empty;
            }
        }

        if (!string.IsNullOrEmpty(table.font))
            mFont = Resources.Load<Font>(table.font);
    }

    /// <summary>
    /// A table counts only if it has texts (a missing asset loads as an empty one).
    /// </summary>
    private static StringTable LoadTable(string language)
    {
        StringTable table = Resources.Load<StringTable>(k_TablePath + language);
        if (table == null || table.entries == null || table.entries.Length == 0)
            return null;

        return table;
    }
}
