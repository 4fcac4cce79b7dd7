namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// The data-policy texts for IT: no IT phrase table ships with the package, so the English phrases are shown.
    /// </summary>
    public class IT : EN
    {
        public override SupportedLanguage Language => SupportedLanguage.IT;
    }
}
