/*
 * A cutscene asset that runs a fixed chain: an optional start dialogue, an optional camera flight
 * to a settlement, an optional end dialogue, then an optional camera mode reset. Each step hands
 * control to the next through a completion callback. OpenMenu at the start is paired with
 * CloseMenu at the end.
 */
namespace MissionMap
{
    using System;
    using UnityEngine;
    using WelbeVel.UI;

    [Serializable]
    [CreateAssetMenu(fileName = "MissionMapCutscene", menuName = "Warships/MissionMap/MissionMapCutscene", order = 1)]
    public class MissionMapCutscene : ScriptableObject
    {
        public DialogueData StartDialogue;
        public DialogueData EndDialogue;
        public LocationID CameraTargetLocation;
        public bool ResetCameraTargetOnComplete;
        public CameraTarget CameraTargetOnComplete;
        /// <summary>
        /// Kept in a field until the chain ends, so a second call before then replaces the first
        /// caller's callback.
        /// </summary>
        private Action onComplete;

        public void ShowCutsccene(Action _onComplete = null)
        {
            MissionMapEvents.OpenMenu();
            onComplete = _onComplete;
            ShowDialogueStart();
        }

        private void ShowDialogueStart()
        {
            if (StartDialogue != null)
            {
                DialogueText.ShowDialogue(StartDialogue, null, PlayCameraAnimation);
            }
            else
            {
                PlayCameraAnimation();
            }
        }

        private void PlayCameraAnimation()
        {
            if (CameraTargetLocation != LocationID.None)
            {
                // The settlement's transform comes back from an event query, and the end dialogue
                // waits for the camera flight.
                Transform target = MissionMapEvents.RequestSettlementLocation(CameraTargetLocation);
                MissionMapEvents.CameraMoveToTarget(target, ShowEndDialogue);
            }
            else
            {
                ShowEndDialogue();
            }
        }

        private void ShowEndDialogue()
        {
            if (EndDialogue != null)
            {
                DialogueText.ShowDialogue(EndDialogue, null, ResetCameraTarget);
            }
            else
            {
                ResetCameraTarget();
            }
        }

        private void ResetCameraTarget()
        {
            if (ResetCameraTargetOnComplete)
            {
                MissionMapEvents.SetCameraTarget(CameraTargetOnComplete);
            }
            if (onComplete != null)
                onComplete();
            // Cleared after the call so the callback cannot run twice.
            onComplete = null;
            MissionMapEvents.CloseMenu();
        }
    }
}
