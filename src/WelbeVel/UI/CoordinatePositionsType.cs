namespace WelbeVel.UI
{
    /// <summary>
    /// How should the Explosion be orientation before its passed to the ExplosionTr.
    /// </summary>
    public enum CoordinatePositionsType
    {
        /// <summary>
        /// If explosion is too close to the border, the <see cref="AnchorPos3D" /> field in TextureRenderer,
        /// can be changed, and View Explosion Renderer while dragging the <see cref="TextureRenderer"/> window
        /// around. Change to somethings that makes the Explosion Effect be in sight.
        /// </summary>
        AnchorPos3D,
        /// <summary>
        /// Converts explosion local position (to the screen), in relation to the main camera etc.
        /// </summary>
        LocalPosition,
        /// <summary>
        /// Converts explosion local position (to the screen), but does not take into account the main camera etc.
        /// </summary>
        WorldPosition
    }
}
