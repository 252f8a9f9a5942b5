/*
 * Enumerations for the localization code: translation flags, a language-data flag, spreadsheet
 * update modes and the asset kinds a term can hold.
 */
namespace I2.Loc
{
    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        /// <summary>
        /// 255 sets every bit, so it includes both Normal and Touch.
        /// </summary>
        AutoTranslated_All = 255
    }

    public enum eLanguageDataFlags
    {
        DISABLED = 1
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum eTermType
    {
        Text,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        Material,
        Object
    }
}
