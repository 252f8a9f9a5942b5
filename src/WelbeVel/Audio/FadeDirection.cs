namespace WelbeVel.Audio
{
    /// <summary>
    /// FadeUp is zero and so the default of an unset field.
    /// </summary>
    public enum FadeDirection
    {
        // Faded up to the desired volume.
        FadeUp,

        // Faded down to half the volume and then paused again.
        FadeDown
    }
}
