/*
 * Extends the GameSparks timer with an Update that receives elapsed ticks.
 */
namespace GameSparks.Platforms {

    public interface IControlledTimer : IGameSparksTimer {
    
        void Update(long ticks);
    }
}
