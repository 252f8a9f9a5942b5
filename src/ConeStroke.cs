/*
 * Places and scales a stroke sprite between two reference transforms by a 0 to 1 value, and
 * toggles its visibility and tint.
 */
using UnityEngine;

public class ConeStroke : MonoBehaviour
{
    public Transform MinPos;
    public Transform MaxPos;
    public SpriteRenderer StrokeSprite;

    public void SetPose(float value)
    {
        // 0 matches MinPos, 1 matches MaxPos and 0.5 lands halfway; Vector3.Lerp clamps values
        // outside 0 to 1.
        StrokeSprite.transform.localPosition = Vector3.Lerp(MinPos.localPosition, MaxPos.localPosition, value);
        StrokeSprite.transform.localScale = Vector3.Lerp(MinPos.localScale, MaxPos.localScale, value);
    }

    public void SetActive(bool value)
    {
        StrokeSprite.gameObject.SetActive(value);
    }

    public void SetColor(Color color)
    {
        StrokeSprite.color = color;
    }
}
