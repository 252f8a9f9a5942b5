/*
 * A menu tab type for equipment that adds no data beyond the base tab.
 */
using UnityEngine;
namespace WelbeVel.Hub
{
    public class EquipmentTab : MenuTab
    {
    }
}
