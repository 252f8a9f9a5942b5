/*
 * Camera modes: follow the player, roam freely, or move toward a target.
 */
namespace MissionMap
{
	public enum CameraTarget
	{
		Player,
		Free,
		MoveToTarget,
	}
}
