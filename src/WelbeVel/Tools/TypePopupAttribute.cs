/*
 * PropertyAttribute that stores one Type for the marked field's drawer to read.
 */
using UnityEngine;

namespace WelbeVel.Tools
{
    public class TypePopupAttribute : PropertyAttribute
    {
        public readonly System.Type Type;

        public TypePopupAttribute(System.Type type)
        {
            this.Type = type;
        }
    }
}
