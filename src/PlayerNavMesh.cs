/*
 * Walks an object to a target with a NavMeshAgent and feeds the agent's speed to the Animator
 * float VelY. Each Update turns off the agent's position and rotation updates, re-enabling them
 * only while moving outside the stopping distance. Inside it, the object faces the look point
 * unless SetUpdateRot(false) was called, the observer is notified, and a target tagged Jugador is
 * turned toward this object.
 */
using Photon.Pun;
using System;
using UnityEngine;
using UnityEngine.AI;

public class PlayerNavMesh : MonoBehaviour
{
    private NavMeshAgent navMeshAgent;
    private GameObject avatarDest = null;
    private Animator animator;
    private Vector3 destination;
    private Vector3 lookDirection;
    private bool updateRot = true;

    public Director.Scripts.IObserver observer;
    private float distance;

    void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        navMeshAgent.updatePosition = false;
        navMeshAgent.updateRotation = false;

        if (navMeshAgent.velocity.magnitude != 0)
        {
            animator?.SetFloat("VelY", navMeshAgent.velocity.magnitude);
            // Uses the destination's height in place of this object's, so only the horizontal gap
            // counts: (0,5,0) to (3,0,4) gives 5.
            distance = Vector3.Distance(new Vector3(this.transform.position.x, destination.y, this.transform.position.z), destination);
            if (distance < navMeshAgent.stoppingDistance)
            {
                if (updateRot)
                {
                    FaceTarget(lookDirection);
                }
                // Runs on each frame the agent still has velocity inside the range, so the
                // observer can be notified several times.
                observer?.Notify();
                if(avatarDest != null)
                {
                    Vector3 lookDir = new Vector3(this.transform.position.x, avatarDest.transform.position.y, this.transform.position.z);
                    avatarDest.GetComponent<PlayerNavMesh>().FaceTarget(lookDir);
                }
            }
            else
            {
                navMeshAgent.updatePosition = true;
                navMeshAgent.updateRotation = true;

            }
        }
    }

    public void SetDestination(GameObject objetivo, float distancia = 1)
    {
        if (objetivo.CompareTag("Jugador")) {
            Debug.Log("Se detecto un avatar");
            avatarDest = objetivo;
        }
        else
        {
            avatarDest = null;
        }

        // Any value below 1, including 0 or negatives, becomes 1; for example, 0.5 gives a
        // stopping distance of 1.
        if (distancia >= 1)
        {
            navMeshAgent.stoppingDistance = distancia;
        }
        else
        {
            navMeshAgent.stoppingDistance = 1f;
        }
        destination = objetivo.transform.position;
        lookDirection = new(destination.x, transform.position.y, destination.z);
        navMeshAgent.SetDestination(destination);
    }

    public float GetStoppingDistance()
    {
        return navMeshAgent.stoppingDistance;
    }
   
    public void SetSpeed(float speed)
    {
        navMeshAgent.speed = speed;
    }

    public float GetSpeed()
    {
        return navMeshAgent.speed;
    }

    public void SetUpdateRot(bool rot)
    {
        updateRot = rot;
    }

    private void FaceTarget(Vector3 dst)
    {
        // Agent rotation is switched off first so it does not undo LookAt.
        navMeshAgent.updateRotation = false;
        transform.LookAt(dst);
    }

    public void Pausar()
    {
        navMeshAgent.ResetPath();
    }


    public NavMeshAgent GetNavAgent()
    {
        return this.navMeshAgent;
    }
}
