using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// Represents a rigidbody hit by the character controller during its movement, and the <see cref="Rigidbody.velocity"/> that should be applied on it at the end of the character's movement.
    /// </summary>
    public struct RigidbodyProjectionHit
    {
        /// <summary>
        /// The rigidbody
        /// </summary>
        public Rigidbody Rigidbody;
        /// <summary>
        /// The point on the character that collides with the rigidbody
        /// </summary>
        public Vector3 HitPoint;
        /// <summary>
        /// The collision normal used to project the rigidbody velocity
        /// </summary>
        public Vector3 EffectiveHitNormal;
        /// <summary>
        /// The character's velocity at the time of the rigidbody hit
        /// </summary>
        public Vector3 HitVelocity;
        /// <summary>
        /// True if this hit has made the character stable
        /// </summary>
        public bool StableOnHit;
    }

    /// <summary>
    /// Determines the way the motor interacts with Rigidbodies
    /// </summary>
    public enum RigidbodyInteractionType
    {
        /// <summary>
        /// None ignores rigidbodies, Kinematic treats them as immovable, and SimulatedDynamic lets
        /// the character push them using the projection hits recorded during movement.
        /// </summary>
        None,
        Kinematic,
        SimulatedDynamic
    }
}
