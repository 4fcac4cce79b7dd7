namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// The data-policy texts for KR: no KR phrase table ships with the package, so the English phrases are shown.
    /// </summary>
    public class KR : EN
    {
        public override SupportedLanguage Language => SupportedLanguage.KR;
    }
}
