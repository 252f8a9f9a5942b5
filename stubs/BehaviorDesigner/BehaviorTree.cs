// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.BehaviorTree, ExternalBehavior): holds and answers the tree's variables; runs no tree (the tree assets are not in src).
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class ExternalBehavior : ScriptableObject
    {
    }

    public class ExternalBehaviorTree : ExternalBehavior
    {
    }

    public class BehaviorTree : MonoBehaviour
    {
        private readonly VariableTable variables = new VariableTable();

        public ExternalBehavior ExternalBehavior { get; set; }

        public void SetVariable(string name, SharedVariable item)
        {
            variables.Set(name, item);
        }

        public void SetVariableValue(string name, object value)
        {
            variables.SetValue(name, value);
        }

        public SharedVariable GetVariable(string name)
        {
            return variables.Get(name);
        }
    }
}
