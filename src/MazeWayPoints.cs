using UnityEngine;
using System;
using System.Collections.Generic;
using MissionMap;

/// <summary>
/// Keeps the current maze checkpoint and tells the mission map about it; an index equal to Count
/// means the maze is finished.
/// </summary>
public class MazeWayPoints : MonoBehaviour
{
    public List<Transform> CheckPoints = new List<Transform>();

    /// <summary>
    /// used to give y position to next check point in 
    /// order to make checkpoints appear one at time( previous should be in our range)
    /// </summary>
    public int NextPointRange = 45;
    int currentCheckPoint;
    /// <summary>
    /// Count is cached in Awake, so checkpoints added later are not counted toward the finish.
    /// </summary>
    int checkPointsLenght;
    Transform currentPoint;
    Transform playerPos;

    void Awake()
    {
        checkPointsLenght = CheckPoints.Count;

    }

    private void OnEnable()
    {
        MissionMapEvents.OnRequestMazePoint += MissionMapEvents_OnRequestMazePoint;
    }

    private void OnDisable()
    {
        MissionMapEvents.OnRequestMazePoint -= MissionMapEvents_OnRequestMazePoint;
    }

    void Start()
    {
        // Start announces checkpoint 0 so the map has a target from the beginning.
        MissionMapEvents.UpdateMazePoints(CheckPoints[currentCheckPoint]);
    }

    private void MissionMapEvents_OnRequestMazePoint(Action<Transform> callback)
    {
        // A finished maze has no point to give; the map was already told it finished.
        if (currentCheckPoint == checkPointsLenght)
        {
            return;
        }
        callback(CheckPoints[currentCheckPoint]);
    }
    /// <summary>
    /// sets the point by index 
    /// </summary>
    /// <param name="index">index of point you want to set as next point</param>
    public void SetCheckPoint(int index)
    {
        currentCheckPoint = index;
        // Reaching Count ends the maze and is not used as an index; larger values are not checked.
        if (currentCheckPoint == checkPointsLenght)
        {
            MissionMapEvents.MazeFinished();
            return;
        }
        currentPoint = CheckPoints[currentCheckPoint];
        MissionMapEvents.UpdateMazePoints(currentPoint);
    }
    /// <summary>
    /// sets the point by transform 
    /// </summary>
    /// <param name="point">point that was reached; the one after it becomes the next point</param>
    public void SetCheckPoint(Transform point)
    {
        // A point not in the list gives IndexOf -1, which makes checkpoint 0 current.
        int index = CheckPoints.IndexOf(point);
        int newPoint = index + 1;
        // Reaching the same point again is ignored, so no repeat update or repeat finish is
        // raised.
        if(newPoint == currentCheckPoint)
        {
            return;
        }
        currentCheckPoint = newPoint;
        if (currentCheckPoint == checkPointsLenght)
        {
            MissionMapEvents.MazeFinished();
            return;
        }
        currentPoint = CheckPoints[currentCheckPoint];
        MissionMapEvents.UpdateMazePoints(currentPoint);
    }

    public void ResetCheckpoints()
    {
        SetCheckPoint(0);
    }
}
