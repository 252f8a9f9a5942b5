/*
 * Inspector-only component holding a faction and a name-generation flag.
 */
using UnityEngine;

namespace MissionMap
{
    public class RandomNameTest : MonoBehaviour
    {
        public FactionType FactionType;
        public bool GenerateName;
    }
}
