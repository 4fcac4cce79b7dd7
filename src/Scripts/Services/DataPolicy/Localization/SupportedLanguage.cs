using System.Collections.Generic;
using BrataRen.Framework.Services.DataPolicy.Localization;

namespace BrataRen.Framework.Services.DataPolicy
{
    public enum SupportedLanguage
    {
        EN, // English - United States
        DE, // German	
        ES, // Spanish
        FR, // French
        IT, // Italian
        CH, // Chinese
        JP, // Japanese
        KR, // Korean
        RU  // Russian
    }

    // Factory to create selected Translator
    public static class SupportedLanguagePrototype
    {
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

            foreach (SupportedLanguage supportedLanguage in System.Enum.GetValues(typeof(SupportedLanguage)))
            {
                listOfInt.Add((int)supportedLanguage);
            }

            return listOfInt.ToArray();
        }
    }
}
