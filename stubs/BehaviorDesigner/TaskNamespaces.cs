// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.Tasks, .Tasks.Movement): src imports these namespaces (GameManager, Player, NetworkArena) and names no type in them.
namespace BehaviorDesigner.Runtime.Tasks
{
    internal static class TasksNamespace
    {
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    internal static class MovementNamespace
    {
    }
}
