/*
 * Two render modes for UI particles, numbered 0 and 1.
 */
namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard = 0,
        StreachedBillboard = 1
    }
}
