/*
 * Shows a building model that matches the level reported by menuData, swapping in the prefab at
 * that index of buildings. OnEnable subscribes to upgrades and builds the current level. Update
 * asks menuData to check for an upgrade every frame, and OnUpgrade rebuilds when one fires.
 */
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.SocialPlatforms;

namespace WelbeVel.Hub
{
    public class Building : MonoBehaviour
    {
        [Header("Building")]
        [SerializeField]
        protected GameObject[] buildings;
        public MenuBaseData menuData;

        protected GameObject currentBuilding;
        /// <summary>
        /// Starts at -1 so the first valid level always differs and gets built.
        /// </summary>
        protected int curLevel = -1;

        protected virtual void OnEnable()
        {
            if (menuData != null)
            {
                menuData.OnUpgrade += OnUpgrade;

                UpdateBuilding(menuData.GetLevel());
            }
        }

        protected virtual void OnDisable()
        {
            if (menuData != null)
            {
                menuData.OnUpgrade -= OnUpgrade;
            }
        }

        public virtual void Update()
        {
            if (menuData != null)
            {
                menuData.CheckUpgrade(false);
            }
        }

        protected virtual void OnUpgrade()
        {
            if (menuData != null)
            {
                UpdateBuilding(menuData.GetLevel());
            }
        }

        protected virtual void UpdateBuilding(int currentLevel)
        {
            // A repeated level, a level past the array end or an empty entry leaves the current
            // model in place; with 3 prefabs, level 3 keeps the level-2 model.
            if (curLevel == currentLevel || currentLevel >= buildings.Length || buildings[currentLevel] == null)
            {
                return;
            }

            if (currentBuilding != null)
            {
                Destroy(currentBuilding);
            }

            GameObject building = Instantiate(buildings[currentLevel], transform);
            building.SetActive(true);
            building.transform.localPosition = Vector3.zero;
            building.transform.localRotation = Quaternion.identity;

            curLevel = currentLevel;
            currentBuilding = building;
        }
    }
}
