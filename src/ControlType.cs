/// <summary>
/// Player input schemes: tilting the device or touching the screen.
/// </summary>
public enum ControlType {
	Tilt,
	Touch	
}
