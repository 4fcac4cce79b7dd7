/*
 * Maps the Language enum to each language's own display name, and Unity's SystemLanguage onto
 * Language. Both switches fall back to English: an unlisted Language shows "English", and any
 * system language outside the eight handled, such as Japanese, becomes EN. Portuguese of any
 * region maps to PT_BR.
 */
using UnityEngine;

namespace BrataRen.Framework.Core {
	public static class LanguageExtensions {
		public static string GetName(this Language lang) {
			switch (lang) {
				case Language.DE:    return "Deutsch";
				case Language.EN:    return "English";
				case Language.ES:    return "Español";
				case Language.FR:    return "Français";
				case Language.IT:    return "Italiano";
				case Language.PT_BR: return "Português (BR)";
				case Language.RU:    return "русский язык";
				case Language.TR:    return "Türkçe";
				default: return "English";
			}
		}

		public static Language ToLanguage(this SystemLanguage systemLang) {
			switch (systemLang) {
				case SystemLanguage.German:     return Language.DE;
				case SystemLanguage.English:    return Language.EN;
				case SystemLanguage.Spanish:    return Language.ES;
				case SystemLanguage.French:     return Language.FR;
				case SystemLanguage.Italian:    return Language.IT;
				case SystemLanguage.Portuguese: return Language.PT_BR;
				case SystemLanguage.Russian:    return Language.RU;
				case SystemLanguage.Turkish:    return Language.TR;
				default: return Language.EN;
			}
		}
	}
}
