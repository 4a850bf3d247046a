/*
 * Serializable value pair holding a walk speed and a jump force, which the constructor sets
 * together.
 */
using System;
using UnityEngine;

[Serializable]
internal struct GrabbingObjectPenguinStats
{
    public float WalkSpeed;
    public float JumpForce;

    public GrabbingObjectPenguinStats(float walkSpeed, float jumpForce)
    {
        WalkSpeed = walkSpeed;
        JumpForce = jumpForce;
    }
}
