// Stand-in for Curvy (FluffyUnderware.Curvy.Controllers.SplineController): the members src's SplineTouchController uses; plain, it moves nothing (no spline is in src).
using FluffyUnderware.Curvy;
using UnityEngine;

namespace FluffyUnderware.Curvy.Controllers
{
    public class SplineController : MonoBehaviour
    {
        public float Speed { get; set; }
        public int Direction { get; set; } = 1;
        public CurvyUpdateMethod UpdateIn { get; set; }

        protected virtual void Update()
        {
        }

        protected virtual void LateUpdate()
        {
        }

        protected virtual void FixedUpdate()
        {
        }
    }
}
