namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// The data-policy texts for JP: no JP phrase table ships with the package, so the English phrases are shown.
    /// </summary>
    public class JP : EN
    {
        public override SupportedLanguage Language => SupportedLanguage.JP;
    }
}
