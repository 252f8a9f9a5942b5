// Stand-in for Behavior Designer (BehaviorDesigner.Runtime): shared variables that hold one value each; plain, written for this project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Holds only a value, without the Name, IsShared and other settings that Behavior Designer's
    /// SharedVariable carries.
    /// </summary>
    public abstract class SharedVariable
    {
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;

        public T Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public override object GetValue()
        {
            return mValue;
        }

        public override void SetValue(object value)
        {
            mValue = value == null ? default(T) : (T)value;
        }

        public override string ToString()
        {
            return mValue == null ? "null" : mValue.ToString();
        }
    }

    public class SharedInt : SharedVariable<int>
    {
        public static implicit operator SharedInt(int value)
        {
            return new SharedInt { mValue = value };
        }
    }

    public class SharedGameObject : SharedVariable<GameObject>
    {
        public static implicit operator SharedGameObject(GameObject value)
        {
            return new SharedGameObject { mValue = value };
        }
    }

    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
        public static implicit operator SharedGameObjectList(List<GameObject> value)
        {
            return new SharedGameObjectList { mValue = value };
        }
    }

    // Holds a value set by name for a variable the (absent) tree asset would have declared.
    internal class SharedObjectValue : SharedVariable<object>
    {
    }

    // The named variables of one tree or of the global set.
    internal class VariableTable
    {
        private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();

        public void Set(string name, SharedVariable item)
        {
            variables[name] = item;
        }

        public SharedVariable Get(string name)
        {
            SharedVariable item;
            return name != null && variables.TryGetValue(name, out item) ? item : null;
        }

        public void SetValue(string name, object value)
        {
            SharedVariable item = Get(name);
            if (item == null)
            {
                item = new SharedObjectValue();
                variables[name] = item;
            }
            SharedVariable shared = value as SharedVariable;
            item.SetValue(shared != null ? shared.GetValue() : value);
        }
    }
}
