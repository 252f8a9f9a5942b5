/*
 * Turns a needle to point at the current maze checkpoint relative to the way the player faces. The
 * checkpoint comes from the mission-map point event or from the request made in Start, and
 * UpdateNeedle re-aims the needle every frame once a checkpoint is known.
 */
using UnityEngine;
using DG.Tweening;
using MissionMap;

public class Compass : MonoBehaviour
{
    [SerializeField] private Transform needle;

    private Transform playerPos;
    private Transform currentCheckPoint;
    void Awake()
    {
    }

    private void OnEnable()
    {
        MissionMapEvents.OnMazeFinished += MazeFinished;
        MissionMapEvents.OnUpdateMazePoints += GetCheckPoint;
    }

    private void OnDisable()
    {
        MissionMapEvents.OnMazeFinished -= MazeFinished;
        MissionMapEvents.OnUpdateMazePoints -= GetCheckPoint;
    }

    void Start()
    {
        MissionMapEvents.RequestMazePoints(GetCheckPoint);
    }

    void Update()
    {
        UpdateNeedle();
    }

    void UpdateNeedle()
    {
        // With no checkpoint yet the needle is left alone; the player is looked up only on first
        // use.
        if (currentCheckPoint == null)
            return;

        if (playerPos == null)
            GetPlayer();

        // Both vectors are negated, so this equals the angle between the player's forward and the
        // direction to the checkpoint, from 0 to 180; a checkpoint straight behind gives 180.
        float angle = Vector3.Angle(-playerPos.forward, playerPos.position - currentCheckPoint.position);
        float angleDir = GetAngleDirection();

        // A checkpoint on the player's left gives a positive dot and keeps a positive Z angle; one
        // on the right, or exactly ahead or behind (dot 0), flips the sign.
        if (angleDir <= 0)
            angle = -angle;

        // A new one-second tween starts each frame, so the needle keeps easing toward the latest
        // angle.
        needle.DORotate(new Vector3(0, 0, angle), 1);
    }

    float GetAngleDirection()
    {
        Vector3 playerDirection = -playerPos.right;
        Vector3 checkPointDirection = currentCheckPoint.position - playerPos.position;

        return Vector3.Dot(playerDirection.normalized, checkPointDirection.normalized);
    }

    void GetPlayer()
    {
        // The root of the tagged object is used, so position and facing come from the top of the
        // player hierarchy.
        playerPos = GameObject.FindGameObjectWithTag("Player").transform.root;
    }

    void ResetNeedle()
    {
        needle.DORotate(new Vector3(0, 0, 0), 2);
    }    

    void MazeFinished()
    {
        Debug.Log("YOU DID IT");
    }

    void GetCheckPoint(Transform point)
    {
        currentCheckPoint = point;
    }
}
