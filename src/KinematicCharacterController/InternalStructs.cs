/*
 * Serializable value snapshots of a character motor's state and a physics mover's state, plus the
 * named stages of a movement sweep.
 */
using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Represents the state of a character motor
    /// </summary>
    [System.Serializable]
    public struct KinematicCharacterMotorState
    {
        /// <summary>
        /// Copying this struct copies every field, but AttachedRigidbody is a reference, so copies
        /// share the same Rigidbody.
        /// </summary>
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 BaseVelocity;
        public bool MustUnground;
        public float MustUngroundTime;
        public bool LastMovementIterationFoundAnyGround;
        public CharacterTransientGroundingReport GroundingStatus;
        public Rigidbody AttachedRigidbody;
        public Vector3 AttachedRigidbodyVelocity;
    }

    /// <summary>
    /// Initial is 0, so a default-initialized sweep state starts there.
    /// </summary>
    public enum MovementSweepState
    {
        Initial,
        AfterFirstHit,
        FoundBlockingCrease,
        FoundBlockingCorner
    }

    [System.Serializable]
    public struct PhysicsMoverState
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Velocity;
        public Vector3 AngularVelocity;
    }
}
