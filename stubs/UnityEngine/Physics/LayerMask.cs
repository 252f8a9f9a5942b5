// Stand-in for the Unity engine (UnityEngine.LayerMask): a fixed layer table, written for this project's callers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers, then the names src passes to NameToLayer at free indices 8+.
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player", "Enemy", "Ally", "PlayerFire", "EnemyFire", "PlayerTriggers", "Ground", "Guns",
            "EnemyPersuit", "MapShip", "MapEnemy", "MapLocation", "UI_3d", "", "", "",
            "", "", "", "", "", "", "", ""
        };

        [SerializeField] private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            return Array.IndexOf(names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 ? names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames != null)
                foreach (string n in layerNames)
                {
                    int l = NameToLayer(n);
                    if (l >= 0)
                        mask |= 1 << l;
                }
            return mask;
        }
    }
}
