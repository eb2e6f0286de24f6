using UnityEngine;

namespace KinematicCharacterController.Examples
{
	/// <summary>
    /// The states of the example character controller
    /// </summary>
    public enum CharacterState
    {
        Default,
    }

	/// <summary>
    /// Represents the controlling inputs to the character
    /// </summary>
    public struct PlayerCharacterInputs
    {
        /// <summary>
        /// Axis values are expected in the usual input range of -1 to 1; CameraRotation orients
        /// them into world space.
        /// </summary>
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        /// <summary>
        /// Down and Up flags are one-frame edges, unlike held flags, so they should be cleared
        /// after being consumed.
        /// </summary>
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }

	/// <summary>
    /// Represents the controlling inputs to the character
    /// </summary>
    public struct AICharacterInputs
    {
        /// <summary>
        /// World-space directions given directly by AI, bypassing camera-relative axis conversion.
        /// </summary>
        public Vector3 MoveVector;
        public Vector3 LookVector;
    }

	/// <summary>
    /// Describes the method by which character orientation is decided
    /// </summary>
    public enum OrientationMethod
    {
        TowardsCamera,
        TowardsMovement,
    }
}
