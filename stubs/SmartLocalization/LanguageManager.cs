// Stand-in for SmartLocalization's LanguageManager: one table of texts per language, read from the
// game's Resources, and an event raised when the language changes.
//
// Table format: Resources path "Localization/<code>" (e.g. src/Resources/Localization/ru.txt and
// en.txt), a UTF-8 text file of `key=value` lines. The key is everything before the first '=',
// trimmed; the value is the rest of the line as written. In the value, `\n` stands for a line
// break and `\\` for a backslash. Blank lines and lines starting with '#' are skipped; a later
// line with the same key wins. No table is loaded until ChangeLanguage is called; a key missing
// from the loaded table answers the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager : MonoBehaviour
    {
        public const string ResourceFolder = "Localization/";

        private static LanguageManager instance;

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        static LanguageManager()
        {
            EngineHost.Resetting += () => instance = null;
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("LanguageManager");
                    instance = go.AddComponent<LanguageManager>();
                }
                return instance;
            }
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        // Loads the table of the language and tells every listener; an unknown language is
        // refused with an error and the current table stays.
        public void ChangeLanguage(string languageCode)
        {
            TextAsset asset = Resources.Load<TextAsset>(ResourceFolder + languageCode);
            if (asset == null)
            {
                Debug.LogError("LanguageManager: no language table at Resources/" + ResourceFolder + languageCode);
                return;
            }
            texts.Clear();
            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.TrimEnd('\r');
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                texts[line.Substring(0, eq).Trim()] = Unescape(line.Substring(eq + 1));
            }
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(this);
            }
        }

        public string GetTextValue(string key)
        {
            string value;
            if (key != null && texts.TryGetValue(key, out value))
            {
                return value;
            }
            return key;
        }

        private static string Unescape(string value)
        {
            if (value.IndexOf('\\') < 0)
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                if (c == '\\' && i + 1 < value.Length && (value[i + 1] == 'n' || value[i + 1] == '\\'))
                {
                    sb.Append(value[i + 1] == 'n' ? '\n' : '\\');
                    i++;
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
