/*
 * Checks how Localize chooses, switches and applies the language. At start the choice is the saved
 * LOCALIZE_KEY, else the system UI culture if it is listed, else English. It also checks the
 * language page, UILocalization labels and TextMesh texts, and that every language CSV matches the
 * Messages fields. Restart changes the process-wide UI culture and reloads gameplay to act as a
 * new launch. The culture is restored in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Navigation;

public class LocalizationTests : GameTest
{
    /// <summary>
    /// forget deletes the saved language before prefs are reread, so that the system culture
    /// decides.
    /// </summary>
    static string Restart(string culture, bool forget)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        if (forget) PlayerPrefs.DeleteKey("LOCALIZE_KEY");
        PlayerPrefs.Reload();
        Load(LEVEL.GAMEPLAY);
        return Localize.currentLanguage;
    }

    [Fact]
    public void TheStartPicksTheSavedLanguageElseAListedSystemLanguageElseEnglishAndKeepsIt()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // de-DE with nothing saved picks German and saves it. fr-FR then keeps the saved
            // German. hu-HU after forgetting falls back to English.
            Assert.Equal("German", Restart("de-DE", true));
            Assert.Contains("BESTE PUNKTZAHL", Program.Screen());
            Assert.Equal("German", Restart("fr-FR", false));
            Assert.Equal("English", Restart("hu-HU", true));
            Assert.Empty(EngineHost.Errors);
        }
        finally { CultureInfo.CurrentUICulture = culture; }
    }

    /// <summary>
    /// Every button's BG sprite must be the selected sprite for the named button and the deselected
    /// sprite for all the others.
    /// </summary>
    static void Highlighted(LanguagePage page, string name) => Assert.All(page.buttons, b => Assert.Equal(
        b.name == name ? page.selectedLanguageButtonSprite : page.deselectedLanguageButtonSprite, b.transform.Find("BG").GetComponent<Image>().sprite));

    [Fact]
    public void PressingALanguageButtonLoadsItRetitlesThePageHighlightsItAloneAndHoldsAtTheNextStart()
    {
        Load(LEVEL.LANGUAGE);
        LanguagePage page = Find("LanguagePage").GetComponent<LanguagePage>();
        Highlighted(page, "English");
        Click("French");
        Assert.Equal("LANGUE", page.languageTitle.text);
        Highlighted(page, "French");
        // World.Start reruns the start-up, and the French chosen on the page is still in force.
        World.Start();
        Assert.Equal("French", Localize.currentLanguage);
        Assert.Contains("MEILLEUR SCORE", Program.Screen());
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// The object's name is the key that UILocalization looks up. "?" makes any rewrite visible.
    /// </summary>
    static Text Label(string key, bool capital)
    {
        GameObject go = Scenes.Go(key);
        go.AddComponent<UILocalization>().isToCapital = capital;
        Text text = go.AddComponent<Text>();
        text.text = "?";
        return text;
    }

    [Fact]
    public void LabelsShowTheirKeysTextInCapitalsWhereAskedAndTextMeshBreaksAtItsFirstSpace()
    {
        PlayerPrefs.SetString("LOCALIZE_KEY", "Spanish");
        Load(LEVEL.GAMEPLAY);
        // The same key is shown capitalized or as written, and an unknown key clears the label.
        Text upper = Label("access_permission", true), asIs = Label("access_permission", false), missing = Label("no_such_key", true);
        Run(0.1f);
        Assert.Contains("MEJOR PUNTUACIÓN", Program.Screen());
        Assert.Equal(("PERMISO DE ACCESO", "Permiso de Acceso", ""), (upper.text, asIs.text, missing.text));
        GameObject mesh = Find("Menu").transform.Find("game_over").gameObject;
        // TextMesh breaks at its first space only, so "FIN DEL JUEGO" becomes "FIN\nDEL JUEGO".
        // Its renderer sorts at 999.
        Assert.Equal("FIN\nDEL JUEGO", mesh.GetComponent<TextMesh>().text);
        Assert.Equal(999, mesh.GetComponent<MeshRenderer>().sortingOrder);
        Assert.Equal("TOCA", Localize.Instance.GetTextWithVariableKey("tap"));
    }

    [Fact]
    public void EveryLanguageFileHasALinePerMessageAndKeepsHashtagsLinksAnd100()
    {
        var fields = typeof(Messages).GetFields();
        foreach (string language in Enum.GetNames(typeof(Localize.Languages)))
        {
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", language + ".csv"));
            Assert.DoesNotContain("\r", text);
            // The first comma-separated field of each non-empty line must give exactly the set of
            // Messages field names, with no key missing or extra.
            Assert.Equal(fields.Select(f => f.Name).OrderBy(n => n), text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(',')[0]).OrderBy(n => n));
            Localize.Instance.ChangeLanguage(language);
            // Every hashtag, http or https link and "100" in a Messages value must appear again in
            // that key's translation.
            foreach (var f in fields)
                foreach (Match m in Regex.Matches((string)f.GetValue(null), @"#\w+|https?://[\w./]*\w|100"))
                    Assert.Contains(m.Value, Localize.Instance.GetTextValue(f.Name));
        }
        // A CRLF copy of English shows that the loader drops the \r, since the values come back as
        // plain "TAP" and "GAME OVER". The copy is deleted even if the check fails.
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Languages"), crlf = Path.Combine(dir, "CrlfEnglish.csv");
        File.WriteAllText(crlf, File.ReadAllText(Path.Combine(dir, "English.csv")).Replace("\n", "\r\n"));
        try
        {
            Localize.Instance.ChangeLanguage("CrlfEnglish");
            Assert.Equal(("TAP", "GAME OVER"), (Localize.Instance.GetTextValue("tap"), Localize.Instance.GetTextValue("game_over")));
        }
        finally { File.Delete(crlf); }
    }
}
