namespace BrataRen.Framework.Services.DataPolicy.Localization
{
    /// <summary>
    /// The data-policy texts for FR: no FR phrase table ships with the package, so the English phrases are shown.
    /// </summary>
    public class FR : EN
    {
        public override SupportedLanguage Language => SupportedLanguage.FR;
    }
}
