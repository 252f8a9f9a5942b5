/*
 * Lists every combination of the X, Y and Z axes, plus None.
 */
namespace DaldeRio.Networking
{
	public enum AxisSyncMode
	{
		None,
		AxisX,
		AxisY,
		AxisZ,
		AxisXY,
		AxisXZ,
		AxisYZ,
		AxisXYZ
	}
}
