/*
 * Holds a persistent singleton table of localized strings keyed by ID. The first instance to run
 * Awake registers itself, survives scene loads and fills the table from the Text/GameStrings
 * resource; any later instance destroys its own GameObject. GetString returns the text for the
 * current locale, or an empty string when the key is unknown. The params overload formats that
 * text with its arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameStrings : MonoBehaviour
{
    public enum LocalizeLocale
    {
        Japanese,
    }

    public class GameString
    {
        public string ID;
        public string Japanese;
    }

    private Dictionary<string, GameString> mDictionary;
    private LocalizeLocale mLocale;

    private static GameStrings sInstance;

    public static GameStrings GetInstance()
    {
        // This is null until the first instance's Awake has run.
        return sInstance;
    }

    public LocalizeLocale GetLocale()
    {
        return mLocale;
    }

    public void SetLocale(LocalizeLocale iLocale)
    {
        mLocale = iLocale;
    }

    /// <summary>
    /// リソースから現在の言語の言語文字列を取得
    /// </summary>
    public string GetString( string iKey )
    {
        if (!mDictionary.ContainsKey(iKey))
        {
            return string.Empty;
        }

        switch (mLocale)
        {
            case LocalizeLocale.Japanese: return mDictionary[iKey].Japanese;
        }

        return string.Empty;
    }

    /// <summary>
    /// リソースから現在の言語の言語文字列を取得し、
    /// 配列から足りない文字を埋めて言語文字列にして取得
    /// </summary>
    public string GetString(string iKey, params object[] iObjects)
    {
        string result = GetString(iKey);
        // An unknown key returns empty here without calling string.Format.
        if (result == string.Empty)
        {
            return result;
        }

        return string.Format(result, iObjects);
    }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);

        Deserialize(null);
    }

    /// <summary>
    /// 文字リストを取得
    /// </summary>
    public void Deserialize(string iRawString)
    {
        if (iRawString == null || iRawString == string.Empty)
        {
            mDictionary = new Dictionary<string, GameString>();

            var textAsset = Resources.Load<TextAsset>("Text/GameStrings");

            var lineSplit = new string[] {Environment.NewLine};
            string[] lineArray = textAsset.text.Split(lineSplit, StringSplitOptions.None);

            foreach (string s in lineArray)
            {
                // Each line is split on commas. Column 0 is the key and column 1 is the text, with
                // literal backslash-n sequences turned into line breaks. Further columns are
                // dropped, so text containing a comma is cut at it.
                string[] column = s.Split(',');
                if (column.Length < 2)
                {
                    continue;
                }

                // Dictionary.Add throws on a key already present, so each ID must appear only once
                // in the file.
                mDictionary.Add(column[0],
                    new GameString()
                    {
                        ID = column[0],
                        Japanese = column[1].Replace("\\n", "\n"),
                    }
                );
            }
        }
    }
}
