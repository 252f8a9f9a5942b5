using UnityEngine;

namespace WelbeVel.Utility
{
    /// <summary>
    /// Puts a sprite into a material texture slot: its texture, with offset and scale set so only
    /// the sprite's rect of an atlas is shown.
    /// </summary>
    public static class MaterialExtensions
    {
        public static void SetSprite(this Material material, string name, Sprite sprite)
        {
            Texture2D texture = sprite != null ? sprite.texture : null;
            material.SetTexture(name, texture);
            if (texture == null || texture.width == 0 || texture.height == 0) return;

            Rect rect = sprite.rect;
            material.SetTextureOffset(name, new Vector2(rect.x / texture.width, rect.y / texture.height));
            material.SetTextureScale(name, new Vector2(rect.width / texture.width, rect.height / texture.height));
        }
    }
}
