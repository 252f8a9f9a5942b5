/// <summary>
/// Three banking states for a turn: left, right, or none.
/// </summary>
enum BankDirection
{
	Left,
	Right,
	None
}
