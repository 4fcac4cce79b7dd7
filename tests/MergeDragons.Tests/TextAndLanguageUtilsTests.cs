using BrataRen.Framework.Core;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The framework's small helpers: text checks and GZIP+Base64 packing, object array casting, language names.
    public class TextAndLanguageUtilsTests
    {
        [Fact]
        public void PackedTextUnpacksToTheSameTextAndTheCharacterChecksHoldTheirSets()
        {
            string text = "Drachen-Lager: 12 Eier, 3 Drachen! Ünïcödé ✓";
            string packed = StringUtils.CompressGZIP(text);

            Assert.NotEqual(text, packed);
            Assert.Equal(text, StringUtils.DecompressGZIP(packed));
            Assert.True(StringUtils.IsAlpha("Kala"));
            Assert.False(StringUtils.IsAlpha("Kala1"));
            Assert.True(StringUtils.IsAlphaNumeric("Kala1"));
            Assert.False(StringUtils.IsAlphaNumeric("Kala_1"));
            Assert.True(StringUtils.IsAlphaNumericWithUnderscore("Kala_1"));
        }

        [Fact]
        public void ArrayCastKeepsTheOrderAndDropsNullsAndOtherTypes()
        {
            object[] mixed = { "a", null, "b", 5, "c" };
            Assert.Equal(new[] { "a", "b", "c" }, mixed.As<string>());
        }

        [Fact]
        public void DeviceLanguageMapsToAGameLanguageAndItsNameWithEnglishAsFallback()
        {
            Assert.Equal(Language.PT_BR, SystemLanguage.Portuguese.ToLanguage());
            Assert.Equal("Português (BR)", SystemLanguage.Portuguese.ToLanguage().GetName());
            Assert.Equal(Language.EN, SystemLanguage.Japanese.ToLanguage());
            Assert.Equal("Deutsch", Language.DE.GetName());
        }
    }
}
