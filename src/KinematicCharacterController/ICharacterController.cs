using UnityEngine;

namespace KinematicCharacterController
{
    /// <summary>
    /// The character controller handles what the character does at any point in time.
    /// You need to assign it to the <see cref="KinematicCharacterMotor.CharacterController"/> to start using the character capabilities.
    /// </summary>
    public interface ICharacterController
    {
        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called where the character controller can influence the character's rotation
        /// </summary>
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called where the character controller can influence the character's velocity
        /// </summary>
        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called before the character begins its movement update
        /// </summary>
        void BeforeCharacterUpdate(float deltaTime);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the character has finished its movement update
        /// </summary>
        void AfterCharacterUpdate(float deltaTime);

        /// <summary>
        /// Determine whether a collider should be considered with regards to character collisions (return false to ignore this collider)
        /// </summary>
        bool IsColliderValidForCollisions(Collider coll);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the character has finished its movement update and has found all discrete ground points underneath the motor's capsule
        /// This callback can be used to check stability of ground consisting of multiple discrete points, to help compute the "real" ground normal
        /// </summary>
        void PostGroundingUpdate(float deltaTime);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the motor's ground probing detects a ground hit
        /// </summary>
        void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the motor's movement logic detects a hit
        /// </summary>
        void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called after the motor has finished its ground probing, where it calculates stability and respond accordingly
        /// </summary>
        void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport);

        /// <summary>
        /// (Called by KinematicCharacterMotor during its update cycle)
        /// This is called when the motor detects a discrete collision with an overlaped collider
        /// </summary>
        void OnDiscreteCollisionDetected(Collider hitCollider);
    }
}
