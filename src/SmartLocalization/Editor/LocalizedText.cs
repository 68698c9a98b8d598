using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// LocalizedText MonoBehaviour is for setting localized text on a Unity Text Component
    /// </summary>
    [RequireComponent(typeof (Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// The localized key reference
        /// </summary>
        public string localizedKey = "INSERT_KEY_HERE";
        
        // Cached text object reference
        private Text textObject;

        /// <summary>
        /// Called on start, hooks on event for OnChangeLanguage
        /// </summary>
        void Start()
        {
            // Cache text object reference
            textObject = GetComponent<Text> ();
            // Hook on event for on language update
            LanguageManager languageManager = LanguageManager.Instance;
            // Subscribed here and removed in OnDestroy, so a destroyed label is not left on the
            // event and updated by later language changes.
            languageManager.OnChangeLanguage += OnChangeLanguage;
            // First manual call for initial load
            OnChangeLanguage(languageManager);
        }

        /// <summary>
        /// Called on MonoBehaviour destory. Removes OnChangeLanguage from event hook.
        /// </summary>
        void OnDestroy()
        {
            // Remove from even reference and clean up   
            if(LanguageManager.HasInstance)
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }

        /// <summary>
        /// Event call for when language has changed update textObject.text with latest value from key
        /// </summary>
        /// <param name="languageManager"></param>
        void OnChangeLanguage(LanguageManager languageManager)
        {
            // Runs once from Start and again on every language change, so the label always shows
            // localizedKey's text in the current language.
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }

    }
}
