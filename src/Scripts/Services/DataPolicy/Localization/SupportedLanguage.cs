/*
 * Lists the languages the data-policy texts are offered in and maps each one to a Translator. Each
 * enum value equals the matching UnityEngine.SystemLanguage number, so a device language cast to
 * int compares directly with these values. ToIntArray exposes them as plain ints.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy
{
    public enum SupportedLanguage
    {
        // Values of the matching UnityEngine.SystemLanguage: Translator finds the device language by them
        EN = (int)UnityEngine.SystemLanguage.English, // English - United States
        DE = (int)UnityEngine.SystemLanguage.German, // German	
        ES = (int)UnityEngine.SystemLanguage.Spanish, // Spanish
        FR = (int)UnityEngine.SystemLanguage.French, // French
        IT = (int)UnityEngine.SystemLanguage.Italian, // Italian
        CH = (int)UnityEngine.SystemLanguage.Chinese, // Chinese
        JP = (int)UnityEngine.SystemLanguage.Japanese, // Japanese
        KR = (int)UnityEngine.SystemLanguage.Korean, // Korean
        RU = (int)UnityEngine.SystemLanguage.Russian  // Russian
    }

    // Factory to create selected Translator
    public static class SupportedLanguagePrototype
    {
        /// <summary>
        /// Extension method that returns a new Translator on every call. It returns null for any
        /// int cast to SupportedLanguage that is not one of the nine members, so callers must check
        /// for null.
        /// </summary>
        public static Translator CreateTranslator(this SupportedLanguage language)
        {
            Translator translator = null;
            switch (language)
            {
                case SupportedLanguage.EN:
                    translator = new EN();
                    break;
                case SupportedLanguage.DE:
                    translator = new DE();
                    break;
                case SupportedLanguage.ES:
                    translator = new ES();
                    break;
                case SupportedLanguage.FR:
                    translator = new FR();
                    break;
                case SupportedLanguage.IT:
                    translator = new IT();
                    break;
                case SupportedLanguage.CH:
                    translator = new CH();
                    break;
                case SupportedLanguage.JP:
                    translator = new JP();
                    break;
                case SupportedLanguage.KR:
                    translator = new KR();
                    break;
                case SupportedLanguage.RU:
                    translator = new RU();
                    break;
            }

            return translator;
        }

        public static int[] ToIntArray()
        {
            List<int> listOfInt = new List<int>();

            // Enum.GetValues returns members sorted by numeric value, so the array follows
            // SystemLanguage order, which can differ from the declaration order above. A new array
            // is built on each call.
            foreach (SupportedLanguage supportedLanguage in System.Enum.GetValues(typeof(SupportedLanguage)))
            {
                listOfInt.Add((int)supportedLanguage);
            }

            return listOfInt.ToArray();
        }
    }
}
