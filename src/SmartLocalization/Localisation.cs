using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// The game's texts in the current language ("ru" or "en"), read through LanguageManager from
    /// the tables under Resources/Localization, so LocalizedText labels and GetText show the same
    /// table. A key missing from the table shows as itself.
    /// </summary>
    public class Localisation : MonoBehaviour
    {
        public static Localisation instanceLocalisation;
        public string lang = "ru";

        void Awake()
        {
            instanceLocalisation = this;
            Init();
        }

        /// <summary>
        /// Loads the table of lang; LocalizedText labels refresh through OnChangeLanguage.
        /// </summary>
        public void Init()
        {
            LanguageManager.Instance.ChangeLanguage(lang);
        }

        public string GetText(string key)
        {
            return LanguageManager.Instance.GetTextValue(key);
        }

        /// <summary>
        /// Switches ru to en and back, and keeps the choice as the "Language" setting.
        /// </summary>
        public void ChoseLang()
        {
            lang = lang == "ru" ? "en" : "ru";
            PlayerPrefs.SetString("Language", lang == "ru" ? "0" : "1");
            Init();
        }
    }
}
