// Stand-in for SmartLocalization's LanguageManager (localization): a persistent component that reads Resources/Localization/Language.<code>.json ({key: text}) from the output folder, English first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        const string defaultLanguage = "en";

        static LanguageManager instance;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            Engine.OnReset += () => instance = null;
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("LanguageManager");
                    instance = go.AddComponent<LanguageManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        static string Folder()
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization");
        }

        void Awake()
        {
            ChangeLanguage(defaultLanguage);
        }

        // The device here is taken to be set to English.
        public string GetSystemLanguageEnglishName()
        {
            return "English";
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            List<SmartCultureInfo> supported = new List<SmartCultureInfo>();
            if (!Directory.Exists(Folder()))
            {
                return supported;
            }
            string[] files = Directory.GetFiles(Folder(), "Language.*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                string code = name.Substring("Language.".Length);
                supported.Add(new SmartCultureInfo(code, EnglishName(code)));
            }
            return supported;
        }

        static string EnglishName(string code)
        {
            try
            {
                return CultureInfo.GetCultureInfo(code).EnglishName;
            }
            catch (CultureNotFoundException)
            {
                return code;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            string file = Path.Combine(Folder(), "Language." + languageCode + ".json");
            if (!File.Exists(file))
            {
                Debug.Log("LanguageManager: no language file for " + languageCode);
                return;
            }
            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file));
            Debug.Log("LanguageManager: language " + languageCode);
        }

        // Null for a key the language file lacks.
        public string GetTextValue(string key)
        {
            string text;
            if (key != null && texts.TryGetValue(key, out text))
            {
                return text;
            }
            return null;
        }
    }
}
