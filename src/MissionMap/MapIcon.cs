/*
 * Base map marker that caches its own Transform in Awake for subclasses.
 */
using UnityEngine;

namespace MissionMap
{
    public class MapIcon : MonoBehaviour
    {
        [HideInInspector]
        public Transform _transform;

        protected virtual void Awake()
        {
            _transform = transform;
        }

        protected virtual void Start()
        {
        }
    }
}
