using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Marks a string field as a menu name (a MenuInfo Id) for the inspector.
    /// </summary>
    public class MenuNameAttribute : PropertyAttribute { }
}
