/// <summary>
/// Flag groupings: national flags, special flags and a default set.
/// </summary>
public enum FlagCategory
{
	National,
	Special,
	Default
}
