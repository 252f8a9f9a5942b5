/// <summary>
/// Throttle control styles for the player: a wheel or arrow buttons.
/// </summary>
public enum ThrottleType {
	Wheel,
	Arrows
}
