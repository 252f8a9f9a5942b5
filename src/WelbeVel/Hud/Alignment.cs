
/*
 * HUD alignment edges. None comes last, so a default-initialized value is Left.
 */
namespace WelbeVel.Hud
{
    public enum Alignment
    {
        Left,
        Right,
        Top,
        Bottem,
        None,
    }
}
