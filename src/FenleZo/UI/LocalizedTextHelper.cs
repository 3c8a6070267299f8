/*
 * Fills a UI Text with the string that SmartLocalization's LanguageManager returns for
 * LocalizedKey, then replaces each {i} placeholder with keys[i]. The text is refreshed on enable
 * and on every language change; the handler is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using SmartLocalization;


namespace FenleZo.UI {
    [RequireComponent(typeof(Text))]
    public class LocalizedTextHelper : MonoBehaviour {
        public string LocalizedKey = "Insert key here";
        public string[] keys;
        private Text text;

        void Start() {
            text = GetComponent<Text>();

            var languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;

            OnChangeLanguage(languageManager);
        }

        void OnDestroy() {
            if (LanguageManager.HasInstance) {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        void OnChangeLanguage(LanguageManager languageManager) {
            UpdateTexts();
        }

        /// <summary>
        /// OnEnable runs before Start, so UpdateTexts fetches the Text itself if it is still unset.
        /// </summary>
        void OnEnable() {
            UpdateTexts();
        }

        public void UpdateTexts() {
            if (text == null) {
                text = GetComponent<Text>();
            }

            text.text = LanguageManager.Instance.GetTextValue(LocalizedKey);

            if (keys != null) {
                for (int i = 0; i < keys.Length; ++i) {
                    // Example: "Hi {0}, level {1}" with keys ["A", "3"] becomes "Hi A, level 3",
                    // and a placeholder with no matching key stays as written.
                    text.text = text.text.Replace("{" + i + "}", keys[i]);
                }
            }
        }
    }
}
