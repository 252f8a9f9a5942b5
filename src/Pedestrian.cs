/*
 * Drives one pedestrian. Initialize spawns a random body for the type, picks a speed, and scales
 * the animation to that speed. Update then walks it from destination to destination as the manager
 * supplies them. After a random number of arrivals, ResetPedestrian warps it to a manager-chosen
 * spot, pauses it for one second, and sends it off again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using DG.Tweening;

public class Pedestrian : MonoBehaviour
{
    public PedestrianType pedestrianType;

    public List<GameObject> NormalPedestrians = new List<GameObject>();
    public List<GameObject> DrunkPedestrians = new List<GameObject>();

    [HideInInspector]
    public TownPedestriansManager manager;

    public Transform PedestrianSpawn;
    public NavMeshAgent agent;

    public Vector2 NormalSpeed;
    public Vector2 DrunkSpeed;

    float distance;

    Vector3 agentDestination;
    bool resetAgent;

    int walkedToPoints;
    int returnToHouse;

    bool isNormal;

    GameObject pedestrianBody;
    Animator anim;
    float animationSpeed;

    int pedestrianIndexNum;

    public void Initialize(PedestrianType type, Vector3 destination, TownPedestriansManager _manager, int NavPriority, int index)
    {
        manager = _manager;
        agentDestination = destination;
        agent.SetDestination(agentDestination);

        agent.avoidancePriority = NavPriority;
        // The integer Range excludes the top value, so a pedestrian walks to between 3 and 10
        // points before it is reset.
        returnToHouse = UnityEngine.Random.Range(3, 11);
        pedestrianIndexNum = index;


        if (type == PedestrianType.Normal)
        {
            isNormal = true;
        }

        if (isNormal)
        {
            pedestrianBody = UnityEngine.Object.Instantiate(NormalPedestrians[UnityEngine.Random.Range(0, NormalPedestrians.Count)], PedestrianSpawn.position, Quaternion.identity, this.transform);
            agent.speed = UnityEngine.Random.Range(NormalSpeed.x, NormalSpeed.y);
            // Dividing by the range's upper bound makes the fastest possible pedestrian animate at
            // speed 1. For example, a NormalSpeed of (1, 2) and a speed of 1.5 give an animation
            // speed of 0.75.
            animationSpeed = agent.speed / NormalSpeed.y;
        }
        else
        {
            pedestrianBody = UnityEngine.Object.Instantiate(DrunkPedestrians[UnityEngine.Random.Range(0, DrunkPedestrians.Count)], PedestrianSpawn.position, Quaternion.identity, this.transform);
            agent.speed = UnityEngine.Random.Range(DrunkSpeed.x, DrunkSpeed.y);
            animationSpeed = agent.speed / DrunkSpeed.y;
        }

        anim = pedestrianBody.GetComponent<Animator>();
        anim.speed = animationSpeed;

        manager.PedestrianAvoidance(pedestrianIndexNum, agent.speed);
    }

    private void Update()
    {
        // This is the squared distance, so the threshold of 50 means arriving within about 7.07
        // units.
        distance = Vector3.SqrMagnitude(transform.position - agentDestination);

        if (distance < 50 && !resetAgent)
        {
            walkedToPoints++;

            // When the count reaches returnToHouse, the pedestrian is reset instead of being given
            // a new point.
            if (walkedToPoints == returnToHouse)
            {
                resetAgent = true;
                ResetPedestrian();
            }
            else
            {
                agentDestination = manager.PedestrianDestination(isNormal);
                agent.SetDestination(agentDestination);
            }
        }
    }

    private void ResetPedestrian()
    {
        agent.isStopped = true;
        agent.enabled = false;

        // The agent is disabled while it is warped. The manager returns the new position and also
        // writes the next destination through the out parameter.
        agent.Warp(manager.ResetPedestrian(isNormal, out agentDestination));

        agent.enabled = true;

        walkedToPoints = 0;
        resetAgent = false;

        // The pedestrian resumes after one second. The final true makes the delay ignore time
        // scale.
        DOVirtual.DelayedCall(1, () =>
        {
            agent.isStopped = false;
            agent.SetDestination(agentDestination);

        }, true);
    }
}
