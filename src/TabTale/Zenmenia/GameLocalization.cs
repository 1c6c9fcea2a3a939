/*
 * Loads one language's texts from a Resources text file into a key-to-text table and looks keys up
 * in it. Setting language rebuilds the table, and Get loads the default language first if none has
 * been set.
 */
namespace TabTale.Zenmenia
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The texts of the chosen language. language is the Resources path of a text file of
    /// "key=value" lines; a key with no text comes back as itself.
    /// </summary>
    public static class GameLocalization
    {
        const string DefaultLanguage = "Languages/language_en";

        static string mLanguage;
        static Dictionary<string, string> mTexts;

        public static bool localizationHasBeenSet { get; set; }

        public static string language
        {
            get { return mLanguage; }
            set
            {
                mLanguage = value;
                // The table is replaced before the load, so a missing file leaves it empty, not
                // null: every key then comes back as itself, and Get does not fall back to the
                // default.
                mTexts = new Dictionary<string, string>();
                TextAsset pFile = Resources.Load<TextAsset>(value);
                if (pFile == null)
                {
                    Debug.LogError("Language file not found: " + value);
                    return;
                }
                foreach (string pLine in pFile.text.Split('\n'))
                {
                    int pSplit = pLine.IndexOf('=');
                    // A line with no '=' or with an empty key is skipped. "title = Hi" gives
                    // "title" → "Hi". Trim also drops a trailing '\r'. A repeated key keeps its
                    // last value.
                    if (pSplit > 0)
                    {
                        mTexts[pLine.Substring(0, pSplit).Trim()] = pLine.Substring(pSplit + 1).Trim();
                    }
                }
            }
        }

        public static string Get(string pKey)
        {
            if (mTexts == null)
            {
                language = DefaultLanguage;
            }
            string pText;
            return mTexts.TryGetValue(pKey, out pText) ? pText : pKey;
        }
    }
}
