// Stand-in for Behavior Designer (BehaviorDesigner.Runtime.GlobalVariables): the global variable set; holds and answers, cleared on Engine.Reset.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class GlobalVariables
    {
        private static GlobalVariables instance;
        private readonly VariableTable variables = new VariableTable();

        static GlobalVariables()
        {
            Engine.OnReset += () => instance = null;
        }

        public static GlobalVariables Instance
        {
            get { return instance ?? (instance = new GlobalVariables()); }
        }

        public void SetVariable(string name, SharedVariable item)
        {
            variables.Set(name, item);
        }

        public SharedVariable GetVariable(string name)
        {
            return variables.Get(name);
        }
    }
}
