/*
 * Implemented by objects that update themselves from a MenuAddon.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public interface IMenuAddon
    {
        void UpdateAddon(MenuAddon addon);
    }
}
