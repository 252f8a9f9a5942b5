/*
 * Turns a set of transforms into numbered mission map locations. DisableLocations records which
 * indices stay active and hides the others. Start then attaches a SettlementMissionMapLocation to
 * each active transform, initialised with its index, and hides the rest. Amount reports how many
 * transforms the group holds, active or not.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MissionMap
{
    public class SettlementMissionLocationGroup : MonoBehaviour
    {
        [SerializeField]
        private Transform[] LocationGroup;

        List<int> activeLocations;

        public int Amount
        {
            get
            {
                return LocationGroup.Length;
            }
        }

        private void Start()
        {
            for (int i = 0; i < LocationGroup.Length; i++)
            {
                // activeLocations is assigned only in DisableLocations, so that call must come
                // before Start runs. For example, with four transforms and active indices {0, 2},
                // locations 0 and 2 get components with group indices 0 and 2, and locations 1 and
                // 3 are hidden.
                if (activeLocations.Contains(i))
                {
                    SettlementMissionMapLocation location = LocationGroup[i].gameObject.AddComponent<SettlementMissionMapLocation>();
                    location.Initialise(i);
                }
                else
                {
                    LocationGroup[i].gameObject.SetActive(false);
                }
            }
        }

        public void DisableLocations(List<int> _activeLocations)
        {
            activeLocations = _activeLocations;

            for (int i = 0; i < LocationGroup.Length; i++)
            {
                if (activeLocations.Contains(i))
                {
                    continue;
                }
                else
                {
                    LocationGroup[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
