/*
 * Checks both localized label components, the Text one and the TextMeshPro one: each fills its
 * key's template with its placeholder values, redraws when the language changes, and stops
 * following the language once destroyed.
 */
using System.Collections.Generic;
using FenleZo.UI;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class LocalizedTextTests : SceneTest
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ALabelShowsItsKeysTextWithPlaceholdersAndFollowsTheLanguageUntilDestroyed(bool pro)
        {
            LanguageManager.RegisterLanguage("en", new Dictionary<string, string> { ["count"] = "{0} of {1}, {0} left" });
            LanguageManager.RegisterLanguage("de", new Dictionary<string, string> { ["count"] = "{0} von {1}" });
            LanguageManager.RegisterLanguage("fr", new Dictionary<string, string> { ["count"] = "{0} sur {1}" });
            var go = new GameObject("Label");
            // Kept inactive while the key and values are set, so they are in place when the
            // component first enables.
            go.SetActive(false);
            Component label = pro ? go.AddComponent<LocalizedTextProUI>() : (Component)go.AddComponent<LocalizedTextHelper>();
            Example.ChapterScene.Set(label, "LocalizedKey", "count");
            Example.ChapterScene.Set(label, "keys", new[] { "7", "9" });
            go.SetActive(true);
            Host.Frame();
            string Shown() => pro ? go.GetComponent<TextMeshProUGUI>().text : go.GetComponent<Text>().text;
            // The English template uses {0} twice, so both occurrences must be replaced.
            Assert.Equal("7 of 9, 7 left", Shown());

            LanguageManager.Instance.ChangeLanguage("de");
            Assert.Equal("7 von 9", Shown());

            Object.Destroy(label);
            Host.Frame();
            // The text staying German after this switch shows the destroyed component no longer
            // reacts to language changes.
            LanguageManager.Instance.ChangeLanguage("fr");
            Assert.Equal("7 von 9", Shown());
            Assert.Empty(Host.Exceptions);
        }
    }
}
