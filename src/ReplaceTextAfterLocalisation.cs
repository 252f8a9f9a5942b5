/*
 * Replaces every occurrence of ReplaceText with ReplaceWith in the Text on this object once
 * OnTextLocalised is called, waiting until the end of that frame before editing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;

public class ReplaceTextAfterLocalisation : MonoBehaviour
{

    private Text text;

    public string ReplaceText = string.Empty;
    public string ReplaceWith = string.Empty;


    public enum TextPosition
    {
        AfterText,
        BeforeText,
    };

    void OnEnable()
    {
        GetText();
    }

    private void GetText()
    {
        text = GetComponent<Text>();
    }


    public void OnTextLocalised()
    {
        StartCoroutine("AddText");
    }

    IEnumerator AddText()
    {
        yield return new WaitForEndOfFrame();

        if (!text)
        {
            GetText();
        }

        string t = text.text;
        // string.Replace throws when ReplaceText is empty, so the field must be set.
        t = t.Replace(ReplaceText, ReplaceWith);

        text.text = t;
    }

}
