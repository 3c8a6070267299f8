// Stand-in for SmartLocalization: each language's texts are a table that the host registers.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class LanguageManager
    {
        private static LanguageManager _instance;
        private static readonly Dictionary<string, IDictionary<string, string>> Languages = new Dictionary<string, IDictionary<string, string>>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(() =>
        {
            _instance = null;
            Languages.Clear();
        });

        public static LanguageManager Instance => _instance ?? (_instance = new LanguageManager());

        public static bool HasInstance => _instance != null;

        /// <summary>The host's texts for a language code (e.g. "en"); registering again replaces them.</summary>
        public static void RegisterLanguage(string code, IDictionary<string, string> texts) => Languages[code] = texts;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public string CurrentLanguage { get; private set; } = "en";

        /// <summary>The current language's text for the key, or null when it has none.</summary>
        public string GetTextValue(string key) =>
            key != null && Languages.TryGetValue(CurrentLanguage, out var texts) && texts.TryGetValue(key, out var text) ? text : null;

        public void ChangeLanguage(string code)
        {
            CurrentLanguage = code;
            OnChangeLanguage?.Invoke(this);
        }
    }
}
