namespace WelbeVel.Audio
{
    /// <summary>
    /// Music, FX, UI, Voice.
    /// </summary>
    public enum SoundType
    {
        /// <summary>
        /// Music is zero, so unset fields default to Music.
        /// </summary>
        Music,
        FX,
        UI,
        Voice
    }
}
