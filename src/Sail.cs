/*
 * For ships that are not enemies, textures the sail from the saved sail id, using Default for
 * "Default" or an empty id.
 */
using UnityEngine;
using WelbeVel;
public class Sail : Flag
{
    public override void SetFlag()
    {
        if (characterShip != null && !(characterShip is Enemy))
        {
            string banner = characterShip.ShipSaveStats.SailId;

            if (banner == "Default" || string.IsNullOrEmpty(banner))
            {
                mat.mainTexture = Default;
            }
            else
            {
                mat.mainTexture = Singleton<Database>.Instance.GetSail(banner).Texture;
            }
            rend.material = mat;
        }
    }
}
