/*
 * Map icon that extends the base alpha handling to an optional image and adds name, outline, font
 * size and location settings.
 */
using UnityEngine;
using WelbeVel.UI;

public class DefaultMapIconUI : MapIconUI
{
    public UnityEngine.UI.Image Image;
    public UnityEngine.UI.Text NameText;
    public RectTransform NameRect;

    public UnityEngine.UI.Outline Outline;

    public float FontSizeMin;
    public float FontSizeMax;

    public bool DisplayName;

    public LocationID LocationID;

    public override void SetAlpha(float alpha)
    {
        base.SetAlpha(alpha);
        if (Image != null)
        {
            Color imageColor = Image.color;
            imageColor.a = alpha;
            Image.color = imageColor;
        }
    }

    public override float GetAlpha()
    {
        if(Image != null)
        {
            return Image.color.a;
        }
        else
        {
            // With no image assigned there is nothing to fade, so the icon reports itself as fully
            // opaque.
            return 1f;
        }
    }
}
