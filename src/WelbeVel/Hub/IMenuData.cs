/*
 * Exposes a readable and writable MenuBaseData for a menu.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public interface IMenuData
    {
        MenuBaseData MenuData { get; set; }
    }
}
