/*
 * Helpers for the data-policy screens: the list of country codes treated as EEA, an EEA check on a
 * locale string, and conversion of Markdown to TextMesh Pro rich text through CommonMark with a
 * custom formatter.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.DataPolicy.Plugin;

namespace BrataRen.Framework.Services.DataPolicy
{
    public static class Util
    {
        /// <summary>
        /// Builds a new array on every read, so a caller's changes do not affect other readers, at
        /// the cost of one allocation per call.
        /// </summary>
        public static string[] EEACountries
        {
            get { return new string[] { "BE", "BG", "CZ", "DK", "DE", "EE", "IE", "GR", "ES", "FR", "HR", "IT", "CY", "LV", "LT", "LU", "HU", "MT", "NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE", "GB", "IS", "LI", "NO", "CH" }; }
        }

        public static string MarkDownToTextMeshProRichText(string markdownText)
        {
            // Sets the output delegate on CommonMarkSettings.Default, which is global, so every
            // later conversion that uses the default settings also emits TextMesh Pro markup.
            CommonMark.CommonMarkSettings.Default.OutputDelegate = (doc, output, settings) => new TextMeshProFormatter(output, settings).WriteDocument(doc);
            return CommonMark.CommonMarkConverter.Convert(markdownText).Trim();
        }

        public static bool IsEEAUser(string currentLocale = null)
        {
            currentLocale = currentLocale ?? AppSettings.CurrentLocale;

            // A null argument falls back to AppSettings.CurrentLocale; an empty string from either
            // source throws.
            if (string.IsNullOrEmpty(currentLocale))
            {
                throw new ArgumentException("Locale is not a valid string.", "currentLocale");
            }

            // The country is the part after the first underscore, upper-cased. 'de_DE' gives 'DE'
            // and true, 'en_us' gives 'US' and false, and 'en' with no underscore gives false.
            string[] split = currentLocale.Split('_');
            return split.Length > 1 ? Array.IndexOf(EEACountries, split[1].ToUpper()) > -1 : false;
        }
    }
}
