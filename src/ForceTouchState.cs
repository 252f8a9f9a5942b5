/// <summary>
/// Force touch support states, including unknown and an incompatible operating system.
/// </summary>
public enum ForceTouchState
{
	Available,
	Unavailable,
	Unknown,
	IncompatibleOS
}
