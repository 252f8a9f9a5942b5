// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.Tasks, .Tasks.Movement): src imports these namespaces (GameManager, Player, NetworkArena); NetworkArena keeps a NavMeshMovement task field.
namespace BehaviorDesigner.Runtime.Tasks
{
    internal static class TasksNamespace
    {
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    // A movement task of a behaviour tree; the stand-in runs no tree.
    public class NavMeshMovement
    {
    }
}
