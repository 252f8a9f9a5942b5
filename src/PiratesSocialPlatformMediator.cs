/*
 * Selects the social platform provider, always the GameSparks provider taken from the factory.
 */
using UnityEngine;

public class PiratesSocialPlatformMediator : ISocialProviderMediator
{
    public ISocialPlatformProvider GetCurrentlySelectedProvider()
    {
        SocialPlatformFactory.SocialPlatformProviderType providerType = SocialPlatformFactory.SocialPlatformProviderType.GAMESPARKS;

        return SocialPlatformFactory.GetProviderByType(providerType);
    }
}
