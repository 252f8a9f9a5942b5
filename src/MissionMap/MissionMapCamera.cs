/*
 * Drives the mission-map camera in three modes chosen by CameraTarget: Player keeps the camera
 * within CameraLimits of Target, Free glides on drag momentum that decays each frame, and
 * MoveToTarget tracks moveTarget. Touch pinch and drag arrive as MissionMapEvents subscribed in
 * OnEnable and feed fovTarget and dragFactor. Update eases the field of view toward fovTarget and
 * maps it to a 0..1 zoom, which sets the camera offset and the map bounds. A move-to-target
 * request runs two 2-second DOTween tweens on unscaled time, and Update does nothing while the
 * position tween plays.
 */
using System;
using DG.Tweening;
using UnityEngine;


#pragma warning disable 0649

namespace MissionMap
{
    public class MissionMapCamera : MonoBehaviour
    {
        /// <summary>
        /// Followed in Player mode; Awake also places the camera over it.
        /// </summary>
        public Transform Target;
        public Transform moveTarget;

        public float CameraSpeed = 60f;
        public float DecaySpeed = 60f;
        public float MoveToTargetSpeed = 60f;

        public float DRAG_MAX = 1500f;
        public float DRAGMULTIPLIER = 5250f;
        public float DragDecaySpeed = 10f;
        public float zoomLerpMultiplier = 120f;

        private const float FOV_MAX = 90;
        private const float FOV_START = 60;
        private const float FOV_MIN = 25;
        private const float FOV_SHIP_INFO = 45;

        private const float FOV_MULTIPLIER = 400f;
        public const float BASE_ZOOM_DRAG_VALUE = 6f;

        [SerializeField]
        AnimationCurve DragSpeedCurve;

        public Vector3 MinOffset, MaxOffset;
        Vector3 lerpedOffset;
        public Vector3 CameraLimits;
        private Vector3 mapLimits = Vector3.zero;

        Camera cam;
        float curPosX, curPosZ;
        /// <summary>
        /// targetPos is where Update puts the camera; dragFactor is the Free-mode velocity added to
        /// it each second.
        /// </summary>
        Vector3 targetPos, dragFactor;
        float dirX, dirZ;
        /// <summary>
        /// Pinch changes this value; Update eases the real field of view toward it.
        /// </summary>
        float fovTarget = 0;

        protected Tween _cameraTween = null;
        protected Tween _fovTween = null;

        public CameraTarget CameraTarget;

        float unscaledDeltaTime;

        public Vector3 MapLimitsMin;
        public Vector3 MapLimitsMax;
        public float ExtraY;

        private void OnEnable()
        {
            MissionMapEvents.OnMapPinch += OnMapPinch;
            MissionMapEvents.OnCameraDrag += OnCameraDrag;
            MissionMapEvents.OnRequestCameraTargetType += OnRequestCameraTargetType;
            MissionMapEvents.OnPlayerClicked += OnPlayerClicked;
            MissionMapEvents.OnCameraMoveToTarget += MissionMapEvents_OnCameraMoveToTarget;
            MissionMapEvents.OnSetCameraTarget += MissionMapEvents_OnSetCameraTarget;
        }

        private void OnDisable()
        {
            MissionMapEvents.OnMapPinch -= OnMapPinch;
            MissionMapEvents.OnCameraDrag -= OnCameraDrag;
            MissionMapEvents.OnRequestCameraTargetType -= OnRequestCameraTargetType;
            MissionMapEvents.OnPlayerClicked -= OnPlayerClicked;
            MissionMapEvents.OnCameraMoveToTarget -= MissionMapEvents_OnCameraMoveToTarget;
            MissionMapEvents.OnSetCameraTarget -= MissionMapEvents_OnSetCameraTarget;
        }

        private void OnMapPinch(Touch touchOne, Touch touchTwo)
        {
            if (CameraTarget == CameraTarget.MoveToTarget)
                return;

            Vector2 pos = cam.ScreenToViewportPoint(touchOne.position);
            Vector2 pos2 = cam.ScreenToViewportPoint(touchTwo.position);

            Vector2 deltaPrevious = cam.ScreenToViewportPoint(touchOne.deltaPosition);
            Vector2 deltaPrevious2 = cam.ScreenToViewportPoint(touchTwo.deltaPosition);

            // Subtracting each touch's delta gives the finger positions of the previous frame, in
            // viewport units.
            Vector2 touchOnePrevPov = pos - deltaPrevious;
            Vector2 touchTwoPrevPov = pos2 - deltaPrevious2;

            float prevTouchDistance = (touchOnePrevPov - touchTwoPrevPov).magnitude;
            float distance = (pos - pos2).magnitude;

            // Spreading the fingers makes this negative and lowers the FOV. A spread from 0.30 to
            // 0.35 gives -0.05 × 400 = -20 degrees, clamped to 25..90.
            float pinchDt = prevTouchDistance - distance;

            fovTarget = Mathf.Clamp(fovTarget + (pinchDt * FOV_MULTIPLIER), FOV_MIN, FOV_MAX);
        }

        void Awake()
        {
            _transform = transform;
            cam = GetComponent<Camera>();
            fovTarget = cam.fieldOfView = FOV_START;
            // 65 is FOV_MAX minus FOV_MIN, so FOV 60 gives (60-25)/65 ≈ 0.54.
            float perc = Mathf.Clamp01((cam.fieldOfView - FOV_MIN) / 65);
            lerpedOffset = Vector3.Lerp(MinOffset, MaxOffset, perc);

            _transform.position = new Vector3(Target.position.x + lerpedOffset.x, _transform.position.y, Target.position.z + lerpedOffset.z);
            targetPos = _transform.position;


        }

        void Update()
        {
            unscaledDeltaTime = Time.unscaledDeltaTime;
            // The move tween owns position and FOV while it plays.
            if (_cameraTween != null && _cameraTween.IsPlaying())
                return;
            // Mathf.Lerp clamps t at 1, so when a frame takes longer than 1/120 s the FOV reaches
            // fovTarget in that frame.
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovTarget, unscaledDeltaTime * zoomLerpMultiplier);
            float zoom = Mathf.Clamp01((cam.fieldOfView - FOV_MIN) / 65);
            // CameraZoom is raised only when the zoom value changes.
            if (curZoom != zoom)
            {
                curZoom = zoom;

                lerpedOffset = Vector3.Lerp(MinOffset, MaxOffset, curZoom);

                MissionMapEvents.CameraZoom(curZoom);
            }

            if (CameraTarget == CameraTarget.MoveToTarget)
            {
                if (moveTarget != null)
                {
                    targetPos.x = moveTarget.position.x + lerpedOffset.x;
                    targetPos.z = moveTarget.position.z + lerpedOffset.z;
                }
            }
            else if (CameraTarget == CameraTarget.Player)
            {
                dragFactor = Vector3.zero;
                curPosX = _transform.position.x;
                curPosZ = _transform.position.z;
                targetPos.y = _transform.position.y;

                // In Player mode the camera holds still until Target drifts past CameraLimits.
                // Then it is pinned to that edge: with limit 10, target plus offset at 0 and
                // camera at 15, x becomes 10.
                targetPos = Vector3.Lerp(targetPos, _transform.position, DecaySpeed * unscaledDeltaTime);

                if (Mathf.Abs(dirX = (curPosX - (Target.position.x + lerpedOffset.x))) > CameraLimits.x)
                {
                    targetPos.x = Target.position.x + lerpedOffset.x + (CameraLimits.x * Mathf.Sign(dirX));
                }
                if (Mathf.Abs(dirZ = (curPosZ - (Target.position.z + lerpedOffset.z))) > CameraLimits.z)
                {
                    targetPos.z = Target.position.z + lerpedOffset.z + (CameraLimits.z * Mathf.Sign(dirZ));
                }
            }
            else
            {
                // Free mode moves by the drag velocity, which then eases toward zero.
                targetPos += dragFactor * unscaledDeltaTime;
                dragFactor = Vector3.Lerp(dragFactor, Vector3.zero, DragDecaySpeed * unscaledDeltaTime);
            }

            _transform.position = targetPos;
            mapLimits.x = Mathf.Lerp(MapLimitsMin.x, MapLimitsMax.x, curZoom);
            mapLimits.z = Mathf.Lerp(MapLimitsMin.z, MapLimitsMax.z, curZoom);
            // Bounds widen with zoom and are centred on the offset. Each Update that gets here
            // also raises y by ExtraY.
            _transform.position = new Vector3(Mathf.Clamp(_transform.position.x, -mapLimits.x + lerpedOffset.x, mapLimits.x + lerpedOffset.x), _transform.position.y + ExtraY, Mathf.Clamp(_transform.position.z, -mapLimits.z + lerpedOffset.z, mapLimits.z + lerpedOffset.z));
            // targetPos is clamped too, so next frame's drag starts inside the bounds.
            targetPos = new Vector3(Mathf.Clamp(targetPos.x, -mapLimits.x + lerpedOffset.x, mapLimits.x + lerpedOffset.x), targetPos.y, Mathf.Clamp(targetPos.z, -mapLimits.z + lerpedOffset.z, mapLimits.z + lerpedOffset.z));
        }

        /// <summary>
        /// Changes mode without raising CameraTargetChanged.
        /// </summary>
        void LockCamera(CameraTarget _cameraTarget)
        {
            if (_cameraTarget != CameraTarget)
            {
                CameraTarget = _cameraTarget;
                if (CameraTarget == CameraTarget.Player)
                {

                }
            }
        }

        // camera panning

        private void OnCameraDrag(Vector3 dragPos, Vector3 dragDelta)
        {
            if (CameraTarget == CameraTarget.MoveToTarget)
                return;
            // Dragging leaves follow mode and announces Free.
            if (CameraTarget == CameraTarget.Player)
            {
                CameraTarget = CameraTarget.Free;
                MissionMapEvents.CameraTargetChanged(CameraTarget);
            }


            Vector2 pos = cam.ScreenToViewportPoint(dragDelta);
            float ds = DragSpeedCurve.Evaluate((cam.fieldOfView - FOV_MIN) / 65) * BASE_ZOOM_DRAG_VALUE;
            // The drag is subtracted so the map follows the finger. If the curve returns 1, ds is
            // 6: a 0.01 viewport drag takes 315 off dragFactor.x, capped at ±9000.
            dragFactor = new Vector3(Mathf.Clamp(dragFactor.x - (pos.x * DRAGMULTIPLIER * ds), -DRAG_MAX * ds, DRAG_MAX * ds), 0f, Mathf.Clamp(dragFactor.z - (pos.y * DRAGMULTIPLIER * ds), -DRAG_MAX * ds, DRAG_MAX * ds));
        }

        private CameraTarget OnRequestCameraTargetType()
        {
            return CameraTarget;
        }

        // on player clicked
        private void OnPlayerClicked()
        {
            if (CameraTarget == CameraTarget.MoveToTarget)
                return;
            // A click only restores following from Free mode.
            if (CameraTarget == CameraTarget.Free)
            {
                CameraTarget = CameraTarget.Player;
                MissionMapEvents.CameraTargetChanged(CameraTarget);
            }
        }

        private void MissionMapEvents_OnCameraMoveToTarget(Transform _moveTarget, Action onComplete)
        {
            CameraTarget = CameraTarget.MoveToTarget;
            // With no earlier target, or the same one, nothing tweens. The callback runs at once
            // and the FOV snaps to FOV_MIN. Update then tracks the new target.
            if (moveTarget == null || moveTarget == _moveTarget)
            {
                if (onComplete != null)
                    onComplete();
                FieldOfViewTween(0f);
                moveTarget = _moveTarget;
                return;
            }

            moveTarget = _moveTarget;

            if (_cameraTween != null)
                _cameraTween.Kill();

            if (_fovTween != null)
                _fovTween.Kill();

            lastTargetDist = Vector3.Distance(_transform.position, _moveTarget.position);
            // SetUpdate(true) runs the tweens on unscaled time, so they play even when timeScale
            // is 0.
            _cameraTween = DOVirtual.Float(0, 1, 2f, MoveCamera).SetUpdate(true).SetEase(Ease.InCubic).OnComplete(() =>
            {
                if (onComplete != null)
                    onComplete();
            });

            _fovTween = DOVirtual.Float(0, 1, 2f, FieldOfViewTween).SetUpdate(true).SetEase(Ease.Linear);
        }


        void FieldOfViewTween(float value)
        {
            float fov = Mathf.Lerp(FOV_MIN, FOV_MAX, Mathf.Clamp01(lastTargetDist / 4000));
            // sin(π·value) rises and falls, so the FOV widens mid-flight and ends at FOV_MIN. Its
            // peak grows with distance: 2000 units gives 25 + 0.5 × 65 = 57.5.
            cam.fieldOfView = Mathf.Lerp(FOV_MIN, fov, Mathf.Clamp01(Mathf.Sin(Mathf.PI * (value))));
            // Writing fovTarget as well keeps Update from pulling the FOV back after the tween.
            fovTarget = cam.fieldOfView;
        }

        float lastTargetDist;
        void MoveCamera(float value)
        {
            Vector3 pos = _transform.position;
            // The lerp starts from the current position on each call, so the camera closes in
            // along the ease and arrives when value reaches 1.
            pos.x = Mathf.Lerp(_transform.position.x, moveTarget.position.x + lerpedOffset.x, value);
            pos.z = Mathf.Lerp(_transform.position.z, moveTarget.position.z + lerpedOffset.z, value);
            _transform.position = pos;
        }

        float curZoom = 0.0f;
        float curDrag;
        Action onMoveToTargetComplete;
        Transform _transform;
        private void MissionMapEvents_OnSetCameraTarget(CameraTarget target)
        {
            // Clearing moveTarget sends the next move request down the immediate branch.
            if (_cameraTween != null && target == CameraTarget.Player)
            {
                _cameraTween.Kill();
                _cameraTween = null;

                moveTarget = null;
            }
            CameraTarget = target;
        }
    }
}
