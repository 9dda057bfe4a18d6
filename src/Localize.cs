/*
 * Holds the active language and a key-to-text table loaded from a text resource named after that
 * language under Languages, and remembers the choice in PlayerPrefs. On the first Awake it loads
 * the saved language, or else the system language if it is listed, or else English. Other
 * components then look up strings by key, usually the field names of Messages. A separate routine
 * can export the Messages defaults as name,value lines, the same format the loader parses.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

public class Localize : MonoBehaviour {

    /// <summary>
    /// This is static, so it survives scene changes and can be read before any instance exists. It
    /// doubles as the resource name, e.g. "German" loads Languages/German.
    /// </summary>
    public static string currentLanguage = Languages.English.ToString();
    /// <summary>
    /// Only the first instance to initialize sets this; later instances leave it alone and load
    /// nothing.
    /// </summary>
    public static Localize Instance;
    private List<string> availableLanguages = new List<string>();
    private List<string[]> keyValuePair = new List<string[]>();
    private Dictionary<string, string> currentLanguageKeyPair = new Dictionary<string, string>(); 

    private const string LANGUAGE_KEY = "LOCALIZE_KEY";

    public enum Languages {
        English,
        Chinese,
        Portuguese,
        Indonesian,
        Korean,
        Italian,
        Dutch,
        German,
        Urdu,
        Japanese,
        Spanish,
        Swedish,
        Russian,
        Hebrew,
        Turkish,
        Vietnamese,
        Arabic,
        Romanian,
        Polish,
        Greek,
        French,
        Czech, 
        Danish,
        Filippino,
        Finnish,
        Malay,
        Norwegian,
        Thai
    }

    private bool isSaved;

	private void Awake() {
        Init();
    }

    private void Init() {
        if (Instance == null) {
            InitAvailableLanguages();
            Instance = this;
            if (!isSaved) {
                isSaved = true;
                // PlayerPrefs.GetString returns an empty string for a missing key, so a first run
                // falls back to the system language: a German device gives "German", while an
                // Icelandic one, being unlisted, gives "English".
                currentLanguage = PlayerPrefs.GetString(LANGUAGE_KEY) == string.Empty ? GetAvailableLanguage() : PlayerPrefs.GetString(LANGUAGE_KEY);
                ChangeLanguage(currentLanguage);
            }
        }
    }

    private string GetAvailableLanguage() {
        return !availableLanguages.Contains(Application.systemLanguage.ToString()) ? Languages.English.ToString() : Application.systemLanguage.ToString();
    }

    private void InitAvailableLanguages() {
        availableLanguages.Add(Languages.English.ToString());
        availableLanguages.Add(Languages.Chinese.ToString());
        availableLanguages.Add(Languages.Portuguese.ToString());
        availableLanguages.Add(Languages.Indonesian.ToString());
        availableLanguages.Add(Languages.Korean.ToString());
        availableLanguages.Add(Languages.Italian.ToString());
        availableLanguages.Add(Languages.Dutch.ToString());
        availableLanguages.Add(Languages.German.ToString());
        availableLanguages.Add(Languages.Urdu.ToString());
        availableLanguages.Add(Languages.Japanese.ToString());
        availableLanguages.Add(Languages.Spanish.ToString());
        availableLanguages.Add(Languages.Swedish.ToString());
        availableLanguages.Add(Languages.Russian.ToString());
        availableLanguages.Add(Languages.Hebrew.ToString());
        availableLanguages.Add(Languages.Turkish.ToString());
        availableLanguages.Add(Languages.Vietnamese.ToString());
        availableLanguages.Add(Languages.Arabic.ToString());
        availableLanguages.Add(Languages.Romanian.ToString());
        availableLanguages.Add(Languages.Polish.ToString());
        availableLanguages.Add(Languages.Greek.ToString());
        availableLanguages.Add(Languages.French.ToString());
        availableLanguages.Add(Languages.Czech.ToString());
        availableLanguages.Add(Languages.Danish.ToString());
        availableLanguages.Add(Languages.Filippino.ToString());
        availableLanguages.Add(Languages.Finnish.ToString());
        availableLanguages.Add(Languages.Malay.ToString());
        availableLanguages.Add(Languages.Norwegian.ToString());
        availableLanguages.Add(Languages.Thai.ToString());
    }

    /// <summary>
    /// Uses reflection to build one "fieldName,value" line per public field of Messages and writes
    /// them to &lt;language&gt;.csv under persistentDataPath, replacing any earlier file. It then
    /// reloads the current language table.
    /// </summary>
    private void SaveDefaultLanguage() {
        for (var i = 0; i < typeof(Messages).GetFields().Length; i++) {
            FieldInfo field = typeof(Messages).GetFields()[i];
            string[] keyNValue = new string[2];
            keyNValue[0] = field.Name;
            keyNValue[1] = field.GetValue(null).ToString();
            keyValuePair.Add(keyNValue);
        }

        string[][] output = new string[keyValuePair.Count][];
        for (int i = 0; i < output.Length; i++) {
            output[i] = keyValuePair[i];
        }

        int length = output.GetLength(0);
        string delimiter = ",";

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        for (int index = 0; index < length; index++)
            stringBuilder.AppendLine(string.Join(delimiter, output[index]));

        string filePath = GetPath();

        //Write the settings into the new file.
        System.IO.StreamWriter outStream = System.IO.File.CreateText(filePath);
        outStream.WriteLine(stringBuilder);
        outStream.Close();

        ChangeLanguage(currentLanguage);
    }

    /// <summary>
    /// Rebuilds the whole table: it clears it and saves the key to PlayerPrefs before reading
    /// Languages/&lt;languageKey&gt;. A name with no matching resource therefore throws when its
    /// text is read, after the table was cleared and the name saved.
    /// </summary>
    public void ChangeLanguage(string languageKey) {
        currentLanguageKeyPair.Clear();
        currentLanguage = languageKey;
        PlayerPrefs.SetString(LANGUAGE_KEY, currentLanguage);

        // Lines are split on both \r\n and \n, whatever the platform's line ending.
        var messages = new string[GetAllText().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Length];

        // Empty entries are dropped, so blank lines and a trailing newline add no rows.
        for (var i = 0; i < messages.Length; i++) {
            messages[i] = GetAllText().Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)[i];
        }

        for (var i = 0; i < messages.Length; i++) {
            string combinedString = messages[i];
            // Splits at the first comma only, so values may contain commas: "a,b,c" gives key "a"
            // and value "b,c".
            string[] splitedCombinedString = combinedString.Split(new char[] { ',' }, 2);
            // A line with no comma yields one element, so index 1 throws IndexOutOfRangeException,
            // which is caught and the line skipped. A repeated key throws ArgumentException
            // instead, which is not caught here.
            try {
                currentLanguageKeyPair.Add(splitedCombinedString[0], splitedCombinedString[1]);
            } catch (IndexOutOfRangeException e) {
                Console.Write(e);
            }
        }
    }

    public string GetTextWithVariableKey(string key) {
        // Throws KeyNotFoundException for an unknown key, whereas GetTextValue below returns an
        // empty string.
        return currentLanguageKeyPair[key];
    }

    public string GetTextValue(string key) {
        return !currentLanguageKeyPair.ContainsKey(key) ? string.Empty : currentLanguageKeyPair[key];
    }

    public static string GetVariablesName(string variable) {
        return GetMemberName(() => variable);
    }

    /// <summary>
    /// The lambda's body must be a member access, and its member name is returned: () =&gt;
    /// Messages.exit gives "exit", the key used in the language files. Any other body shape fails
    /// the cast with InvalidCastException.
    /// </summary>
    public static string GetMemberName<T>(Expression<Func<T>> memberExpression) {
        var expressionBody = (MemberExpression)memberExpression.Body;
        return expressionBody.Member.Name;
    }

    private string GetAllText() {
        // The path is relative to a Resources folder and has no extension, as Resources.Load
        // expects.
        return ((TextAsset)Resources.Load("Languages/" + currentLanguage)).text;
    }

    private string GetPath() {
        return System.IO.Path.Combine(Application.persistentDataPath, currentLanguage + ".csv");
    }
}
