/*
 * Keeps a static table of social platform providers keyed by type, filled as providers register
 * themselves, plus one mediator whose current selection decides which provider is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class SocialPlatformFactory {
    public enum SocialPlatformProviderType
    {
        GOOGLE_PLAY,
        GAMESPARKS,
        CUSTOM

    }

    private static Dictionary<SocialPlatformProviderType, ISocialPlatformProvider> providers;
    private static PiratesSocialPlatformMediator _socialPlatformMediator;

    static SocialPlatformFactory() {
        providers = new Dictionary<SocialPlatformProviderType, ISocialPlatformProvider>();
        _socialPlatformMediator = new PiratesSocialPlatformMediator ();
    }


    /// <summary>
    /// The first provider registered for a type wins; later ones with the same type are ignored,
    /// not replaced.
    /// </summary>
    public static void RegisterProvider(ISocialPlatformProvider provider)
    {
        if(!providers.ContainsKey(provider.GetProviderType()))
        {
            providers.Add (provider.GetProviderType (), provider);
        }
    }

    public static ISocialPlatformProvider GetProviderByType(SocialPlatformProviderType providerType)
    {
        ISocialPlatformProvider provider;
        // TryGetValue leaves provider null when the type was never registered, so callers get null
        // rather than an exception.
        providers.TryGetValue (providerType, out provider);
        return provider;
    }

    public static ISocialPlatformProvider GetCurrentProvider()
    {
        ISocialProviderMediator mediator = GetCurrentMediator ();
        return mediator.GetCurrentlySelectedProvider();
    }

    public static ISocialProviderMediator GetCurrentMediator()
    {
        return _socialPlatformMediator;
    }
}
