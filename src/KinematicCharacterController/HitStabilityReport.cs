using UnityEngine;

namespace KinematicCharacterController
{
	/// <summary>
    /// Contains the information gathered when evaluating the stability of a hit
    /// </summary>
    public struct HitStabilityReport
    {
		/// <summary>
        /// Is the character grounded on a stable slope
        /// </summary>
		public bool IsStable;

		/// <summary>
        /// Normal that represents the furthest inner surface of the obstruction towards the character capsule interior
        /// </summary>
		public Vector3 InnerNormal;

		/// <summary>
        /// Normal that represents the furthest outer surface of the obstruction away from the character capsule interior
        /// </summary>
		public Vector3 OuterNormal;

		/// <summary>
        /// Did the motor detect and validate a step as the obstruction
        /// </summary>
		public bool ValidStepDetected;

		/// <summary>
        /// The collider that was stepped and validated
        /// </summary>
		public Collider SteppedCollider;

		/// <summary>
        /// Did the motor detect a ledge as the obstruction
        /// </summary>
		public bool LedgeDetected;

		/// <summary>
        /// Is the detected ledge facing an empty space or an edge, as opposed to facing a wall
        /// </summary>
		public bool IsOnEmptySideOfLedge;

		/// <summary>
        /// The distance from the ledge
        /// </summary>
		public float DistanceFromLedge;

		/// <summary>
        /// Is the motor moving towards the empty space of the ledge (opposite of an inside corner)
        /// </summary>
		public bool IsMovingTowardsEmptySideOfLedge;

        /// <summary>
        /// Ledge geometry captured alongside the flags above; only meaningful when LedgeDetected is
        /// true.
        /// </summary>
        public Vector3 LedgeGroundNormal;
        /// <summary>
        /// Direction along the ledge edge, paired with the facing direction to orient the character
        /// relative to it.
        /// </summary>
        public Vector3 LedgeRightDirection;
        public Vector3 LedgeFacingDirection;
    }
}
