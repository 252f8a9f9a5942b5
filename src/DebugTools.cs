/*
 * Builds rich-text strings for Unity's console: panic banners, to-do notes, warnings and
 * unset-field notices. The private helpers turn a random color into the six hex digits that a
 * color tag needs.
 */
using UnityEngine;

public class DebugTools
{
    //Colors
    #region Color Swizzle

    static Color randomColor
    {
        get
        {
            return new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
        }
    }

    /// <summary>
    /// Maps one value to a single hex digit. Out-of-range input is clamped, so -3 gives "0" and 20
    /// gives "F".
    /// </summary>
    static string DenaryToHex(int denary)
    {
        string[] hexCharacter = new string[16] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
        string output = hexCharacter[Mathf.Clamp(denary, 0, 15)];
        return output;
    }

    /// <summary>
    /// Scales each channel to 0..255 and writes two digits per channel: the high digit is the floor
    /// of value/16, and the low digit is the rounded remainder. For example, r = 1 gives 255, which
    /// becomes 15 and 15, so "FF".
    /// </summary>
    static string RGBToHex(Color color)
    {
        float r = color.r * 255;
        float g = color.g * 255;
        float b = color.b * 255;

        string rdig1 = DebugTools.DenaryToHex((int)Mathf.Floor(r / 16));
        string rdig2 = DebugTools.DenaryToHex((int)Mathf.Round(r % 16));
        string gdig1 = DebugTools.DenaryToHex((int)Mathf.Floor(g / 16));
        string gdig2 = DebugTools.DenaryToHex((int)Mathf.Round(g % 16));
        string bdig1 = DebugTools.DenaryToHex((int)Mathf.Floor(b / 16));
        string bdig2 = DebugTools.DenaryToHex((int)Mathf.Round(b % 16));

        string output = rdig1 + rdig2 + gdig1 + gdig2 + bdig1 + bdig2;
        return output;
    }
    #endregion

    /// <summary>
    /// Appends "FF" as the alpha byte, so the tag reads #RRGGBBFF, a fully opaque random color
    /// around a bold fixed banner, followed by the message.
    /// </summary>
    public static string PANIC_RAINBOW(string message)
    {
        return "<b><color=#" + DebugTools.RGBToHex(DebugTools.randomColor) + "FF>" +
            "OH SHIT SON! YOU'VE REALLY FUCKED IT THIS TIME!" + "</color></b>" +
            " (；ﾟДﾟ) - " + message;
    }

    public static string PANIC_ERROR(string message)
    {
        return "<b>" + "OH SHIT SON! YOU'VE REALLY FUCKED IT THIS TIME!" + "</b>" +
            " (；ﾟДﾟ) - " + message;
    }

    public static string Todo(string message)
    {
        return "<color=" + "yellow" + ">Todo</color> " + message;
    }

    public static string Warning(string message)
    {
        return "<color=" + "red" + ">" + message + "</color>";
    }

    #region Logging

    /// <summary>
    /// p_defaultVariable and _gameObject must be non-null, since ToString and name are read from
    /// them directly. The message names the default value in use, the field, the component type and
    /// the object.
    /// </summary>
    public static string UnsetField(System.Type _type, GameObject _gameObject, string p_fieldName, System.Object p_defaultVariable)
    {
        return "Using <color=" + "cyan" + "> " + p_defaultVariable.ToString() + " </color>. " + p_fieldName + " not set in component " +
            "<color=" + "yellow" + ">" + _type.ToString() + "</color> on GameObject " + " <color=" + "yellow" + "> " + _gameObject.name.ToString() + "</color>.";
    }

    #endregion

}
