using UnityEngine.SocialPlatforms;

// Interface that is shared among all platform implementations to make swapping between them easy.
public interface ISocialPlatformProvider : ISocialPlatform
{
	/// <summary>
	/// Gets the type of the provider for external use.
	/// </summary>
	/// <returns>The provider type.</returns>
	SocialPlatformFactory.SocialPlatformProviderType GetProviderType();
}

/// <summary>
/// This is the single point that hands out the current provider, so callers need not know which
/// platform is selected.
/// </summary>
public interface ISocialProviderMediator
{
	/// <summary>
	/// Gets the currently selected provider for SocialPlatform calls.
	/// </summary>
	/// <returns>The currently selected provider.</returns>
	ISocialPlatformProvider GetCurrentlySelectedProvider();
}
