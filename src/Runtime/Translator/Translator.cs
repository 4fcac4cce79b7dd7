/*
 * Looks up phrases for one language and keeps a static current translator that the rest of the
 * code reaches through Instance. Subclasses fill phraseMap and override Language; the static
 * methods replace Instance with a fresh translator of another language, and
 * SetTranslationsFromJSON overwrites existing phrases from JSON text.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    public class Translator
    {
        private TextMeshProFont customFontAsset;

        private static LogWriter logger = GGLogger.GetLogWriter(typeof(Translator), false);

        private static Translator instance;
        public static Translator Instance
        {
            // First access creates an English translator when nothing has been switched in yet.
            get { return instance ?? (instance = SupportedLanguagePrototype.CreateTranslator(SupportedLanguage.EN)); }
        }
        internal Dictionary<string, string> phraseMap = new Dictionary<string, string>();
        
        public virtual SupportedLanguage Language => SupportedLanguage.EN;
        public virtual bool NeedsCustomFont => false;
        
        public string GetPhrase(string phraseKey)
        {
            if (phraseMap.ContainsKey(phraseKey))
            {
                return phraseMap[phraseKey];
            }

            // A missing key comes back wrapped in braces, e.g. "{Error_Title}", rather than null.
            return "{"+phraseKey+"}";
        }

        public string GetPhrase(string phraseKey, params object[] parameters)
        {
            string phrase = null;
            if (phraseMap.ContainsKey(phraseKey))
            {
                phrase = phraseMap[phraseKey];
            }

            int parameterCount = parameters.Length;

            // For a missing key the placeholder is built to survive string.Format: key X with
            // arguments 5 and "y" becomes "{{X with ARGS  {0}, {1}}}", which formats to "{X with
            // ARGS  5, y}".
            if (phrase == null)
            {
                if (parameterCount > 0)
                {
                    phrase = "{{"+phraseKey+" with ARGS ";
                    for (int i = 0; i < parameterCount; i++)
                    {
                        phrase = phrase + (i == 0 ? string.Empty : "," ) + " {"+i+"}";
                    }

                    phrase += "}}";
                }
                else
                {
                    phrase = "{" + phraseKey + "}";
                }
            }
            
            // With no arguments the phrase is returned unformatted, so its braces stay as they
            // are; a null parameters array throws at the Length read above.
            if (parameterCount > 0)
            {
                phrase = string.Format(phrase, parameters);    
            }

            return phrase;
        }

        public void SetTranslationsFromJSON(string jsonText)
        {
            var dictResult = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonText);
            var currentSystemLanguage = Language;
            // languageText may be a nested object or a JSON-encoded string, since ToString yields
            // JSON text for either; every value in it, "language" included, must be a string.
            var langData =
                JsonConvert.DeserializeObject<Dictionary<string, string>>(dictResult["languageText"].ToString());
            string langStr = langData["language"];
            var targetMap = phraseMap;
            // When the language name differs from this instance's, the static instance is switched
            // and updated instead of this one; a name that matches no SystemLanguage leaves
            // Instance unchanged, and its map is still the target.
            if (currentSystemLanguage.ToString() != langStr)
            {
                SwitchTranslationViaSystemLanguageString(langStr);
                targetMap = Instance.phraseMap;
            }
            
            foreach (KeyValuePair<string, string> pair in langData)
            {
                if (pair.Key != "language")
                {
                    if (targetMap.ContainsKey(pair.Key))
                    {
                        targetMap[pair.Key] = pair.Value;
                    }
                    else
                    {
                        logger.Warning("Key is not exists in translation: "+pair.Key);
                    }
                }
            }
        }
        
        public TextMeshProFont GetCustomFontAsset()
        {
            // A font that fails to load stays null, so Load is tried again on the next call.
            if (customFontAsset == null)
            {
                customFontAsset = Resources.Load<TextMeshProFont>("GDPRCustomFontAsset_Legacy");
            }
            return customFontAsset;
        }

        public static void SwitchTranslation(SupportedLanguage language)
        {
            if (instance == null || instance.Language != language)
            {
                // A new translator starts from its constructor's phrases, so JSON updates made to
                // the old instance are lost; asking for the current language keeps the instance.
                instance = SupportedLanguagePrototype.CreateTranslator(language);
                logger.Debug("Switching to language: " + language);
            }
        }

        public static void SwitchTranslationViaSystemLanguage(SystemLanguage systemLanguage)
        {
            SwitchTranslationViaSystemLanguageString(systemLanguage.ToString());
        }

        public static void SwitchTranslationViaSystemLanguageString(string systemLanguage)
        {
            SupportedLanguage? matchingLanguage = null;
            var intArray = SupportedLanguagePrototype.ToIntArray();
            foreach (SystemLanguage language in Enum.GetValues(typeof(SystemLanguage)))
            {
                if (language.ToString() == systemLanguage)
                {
                    int indexOfLanguage = Array.IndexOf(intArray, (int)language);
                    // The matched SystemLanguage number is cast straight to SupportedLanguage; a
                    // system language missing from the supported list falls back to EN, while a
                    // name matching no SystemLanguage leaves the translation as it is.
                    matchingLanguage = indexOfLanguage <= -1 ? SupportedLanguage.EN : (SupportedLanguage)intArray[indexOfLanguage];
                }
            }
            if (matchingLanguage != null)
            {
                SwitchTranslation(matchingLanguage.Value);
            }
        }
    }
}
