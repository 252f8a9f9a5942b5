/*
 * Drives a Curvy spline controller from touch drags: the horizontal drag force sets the speed, and
 * the direction is opposite to the speed's sign.
 */
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.DevTools;
using UnityEngine;

namespace WelbeVel.Curvy
{
    public class SplineTouchController : SplineController
    {
        [Section("SplineTouch")]
        public CameraTouchPanel CameraTouchPanel;
        public float MaxSpeed = 30;

        /// <summary>
        /// A drag of 0.5 with MaxSpeed 30 gives Speed 15 and Direction -1. Mathf.Sign returns 1 for
        /// 0, so a zero speed gives Direction -1. Without a touch panel, the current Speed is kept.
        /// </summary>
        protected virtual void ControlSpeed()
        {
            if (CameraTouchPanel != null)
            {
                Speed = MaxSpeed * CameraTouchPanel.DragForce.x; 
            }

            Direction = (int)Mathf.Sign(Speed) * -1;
        }

        /// <summary>
        /// Each update override calls ControlSpeed only in the phase chosen by UpdateIn, and before
        /// the base update, so movement uses this frame's speed.
        /// </summary>
        protected override void Update()
        {
            if (UpdateIn == CurvyUpdateMethod.Update)
            {
                ControlSpeed();
            }

            base.Update();
        }

        protected override void LateUpdate()
        {
            if (UpdateIn == CurvyUpdateMethod.LateUpdate)
            {
                ControlSpeed();
            }

            base.LateUpdate();
        }

        protected override void FixedUpdate()
        {
            if (UpdateIn == CurvyUpdateMethod.FixedUpdate)
            {
                ControlSpeed();
            }

            base.FixedUpdate();
        }
    }
}
