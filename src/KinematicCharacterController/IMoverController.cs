using UnityEngine;

namespace KinematicCharacterController
{
	/// <summary>
    /// The mover controller determines how moving platforms will move
    /// </summary>
    public interface IMoverController
    {
        /// <summary>
        /// (Called by KinematicCharacterSystem during its update cycle)
        /// This is called where the moving platform can set its goalPosition and goalRotation
        /// </summary>
        void UpdateMovement(out Vector3 goalPosition, out Quaternion goalRotation, float deltaTime);
    }
}
