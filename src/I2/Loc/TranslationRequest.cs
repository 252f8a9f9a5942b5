/*
 * Bundles a term, its text, a source language code, target language codes and result strings.
 */
namespace I2.Loc
{
    public struct TranslationRequest
    {
        public string Term;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }
}
