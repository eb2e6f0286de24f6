/*
 * Loads the string table for the selected language from the matching LocalizationPackage and
 * resolves keys to display text. SetCurrentLanguage rebuilds the lowercase-keyed dictionary and
 * raises OnLanguageChange, to which LocalizedText subscribes in order to redraw. GetString looks
 * keys up, expands embedded <key> and $name references, and turns marked words into yellow
 * uppercase rich-text spans. Awake registers the instance in MasterManager, so other components
 * reading MasterManager.LocalizationManager need it to have run first. Proper names that are never
 * translated live in a separate dictionary keyed with a $ prefix.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    Language prevLanguage;
    [SerializeField] Language currentLanguage;

    public Language CurrentLanguage
    {
        get { return currentLanguage; }
        set
        {
            // The previous language is remembered before the table is rebuilt.
            prevLanguage = currentLanguage;

            SetCurrentLanguage(value);
        }
    }
    public LocalizationPackage[] LocalizationPackages;

    public Dictionary<string, string> NonLocalizedStrings = new Dictionary<string, string>();
    public Dictionary<string, string> LocalizationStrings = new Dictionary<string, string>();

    public readonly string HexYellowColor = "#D4D36B";

    public delegate void OnLanguageChangeDelegate();
    public OnLanguageChangeDelegate OnLanguageChange;

    [Space]
    public bool AutoDetectLanguage = false;

    void AddNonLocalizedString(string _key, string _value)
    {
        // Keys are stored lowercased so that GetString can lowercase the incoming key. Add throws
        // on a repeated key.
        NonLocalizedStrings.Add(_key.ToLower(), _value);
    }

    public enum Language
    {
        English,
        SpanishSpain
    }

    void Awake()
    {
        MasterManager.LocalizationManager = this;

        LocalizationStrings = new Dictionary<string, string>();

        // Auto-detect maps any Spanish system language to SpanishSpain and everything else to
        // English, overriding the serialized value.
        if (AutoDetectLanguage)
        {
            if (Application.systemLanguage == SystemLanguage.Spanish)
                currentLanguage = Language.SpanishSpain;
            else
                currentLanguage = Language.English;
        }

        // The table loads and OnLanguageChange fires here, before the $ names below are
        // registered.
        SetCurrentLanguage(currentLanguage);
        prevLanguage = currentLanguage;

        AddNonLocalizedString("$LazarusRogue", "Lazarus Rogue");
        AddNonLocalizedString("$Lazarus", "Lazarus");

        AddNonLocalizedString("$CatherineRogue", "Catherine Rogue");
        AddNonLocalizedString("$Catherine", "Catherine");
        AddNonLocalizedString("$Valentina", "Valentina");
        AddNonLocalizedString("$ValentinaDiaz", "Valentina Díaz");
    }

    public void DetectLanguage()
    {
        // The system-language pick runs only once per save. The flag is set afterwards, so later
        // calls keep the saved Language.
        if (!MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.DetectLanguage)
        {
            // RETRIEVE SYSTEM LANGUAGE
            if (Application.systemLanguage == SystemLanguage.Spanish)
                SetCurrentLanguage(Language.SpanishSpain);
            else
                SetCurrentLanguage(Language.English);

            MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.Language = currentLanguage;
            MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.DetectLanguage = true;
        }
    }

    void SetCurrentLanguage(Language _newLanguage)
    {
        currentLanguage = _newLanguage;

        // Because the table is cleared first, a missing package leaves only the 'empty' entry, and
        // every other lookup returns an ERROR string.
        LocalizationStrings.Clear();
        LocalizationPackage pack = null;

        // The first package whose Language matches is used, and any later match is ignored.
        for (int i = 0; i < LocalizationPackages.Length; i++)
        {
            if (LocalizationPackages[i].Language == _newLanguage)
            {
                pack = LocalizationPackages[i];
                break;
            }
        }

        if (pack == null)
        {
            string language_missing = _newLanguage.ToString();
            Debug.LogError("Localization Package \"" + language_missing + "\" is missing");
        }
        else
        {
            for (int i = 0; i < pack.LocalizationStrings.Count; i++)
            {
                // Keys are lowercased, so two keys that differ only in case make Add throw.
                LocalizationStrings.Add(pack.LocalizationStrings[i].Key.ToLower(), pack.LocalizationStrings[i].Value);
            }
        }

        // 'empty' maps to an empty string in every language. A package key named empty would
        // collide with this Add.
        LocalizationStrings.Add("empty", string.Empty);

        if (OnLanguageChange != null) OnLanguageChange.Invoke();
    }

    public string GetString(string _key, bool _uppercase = false, bool _ignoreSpecialChars = false)
    {
        // Keys starting with % are literals: the prefix is dropped and the rest is returned
        // untranslated, so %Score gives Score.
        if (_key.StartsWith("%"))
        {
            if (!_uppercase)
                return _key.Remove(0, 1);
            return _key.Remove(0, 1).ToUpper();
        }

        // A $ key that is not found among the names falls through to the normal table lookup.
        if (_key.StartsWith("$"))
        {
            if (NonLocalizedStrings.ContainsKey(_key.ToLower()))
            {
                string str = NonLocalizedStrings[_key.ToLower()];

                if (!_uppercase)
                    return str;
                return str.ToUpper();
            }
        }

        _key = _key.ToLower();

        // This is checked after the prefixes, so an empty key returns an empty string rather than
        // an ERROR message.
        if (string.IsNullOrEmpty(_key))
            return string.Empty;

        if (LocalizationStrings.ContainsKey(_key))
        {
            string str = LocalizationStrings[_key];

            if (!_ignoreSpecialChars)
            {
                // Words are split on spaces and punctuation so that embedded references can be
                // found. A word counts as a reference when it has angle brackets or starts with $.
                // Its bare form, with brackets and quotes removed, is looked up in both tables and
                // replaced in place, keeping the brackets. Example: 'Find <key_item>.' with
                // key_item set to Old Key becomes 'Find <Old Key>.', and the passes below turn
                // that into 'Find <color=#D4D36B><uppercase>Old Key</color></uppercase>.'
                string[] array = str.Split(new char[] { ' ', ',', '.', ':', '\t' });

                for (int i = 0; i < array.Length; i++)
                {
                    string newWord = array[i].Replace("<", "").Replace(">", "").Replace("\"", "");
                    string token = array[i];
                    bool marked = token.Contains("<") || token.Contains(">") || newWord.StartsWith("$");

                    if (newWord.Trim() != "" && marked)
                    {
                        if (LocalizationStrings.ContainsKey(newWord.ToLower()))
                            str = ReplaceToken(str, token, token.Replace(newWord, LocalizationStrings[newWord.ToLower()]));

                        if (NonLocalizedStrings.ContainsKey(newWord.ToLower()))
                            str = ReplaceToken(str, token, token.Replace(newWord, NonLocalizedStrings[newWord.ToLower()]));
                    }
                }
                char prevSymbol = '<';
                char prevSymbol2 = '>';
                char newSymbol = '$';
                char newSymbol2 = '@';

                // Brackets are swapped for $ and @ first, so the tag text inserted next, which
                // itself contains < and >, is not swapped again. Any other $ or @ already in the
                // text also becomes a tag.
                str = str.Replace(prevSymbol, newSymbol).Replace(prevSymbol2, newSymbol2);

                str = str.Replace("$", "<color=#D4D36B><uppercase>").Replace("@", "</color></uppercase>");
            }

            // Escaped \n sequences and [break] markers both become real line breaks, even when
            // special characters are ignored.
            str = str.Replace("\\n", "\n").Replace("[break]", "\n");

            if (!_uppercase)
                return str;
            else
                return str.ToUpper();
        }

        // An unknown key returns the lowercased key after an ERROR prefix, so missing entries show
        // up on screen.
        return "ERROR: " + _key;
    }

    static string ReplaceToken(string _text, string _token, string _value)
    {
        // Matches the token only where it is not preceded by a word character or $ and not
        // followed by a word character, so '<key>' inside '<key>s' is left alone. The evaluator
        // returns _value verbatim, so $ sequences in it are not read as regex substitutions.
        return Regex.Replace(_text, @"(?<![\w$])" + Regex.Escape(_token) + @"(?!\w)", m => _value);
    }

}
