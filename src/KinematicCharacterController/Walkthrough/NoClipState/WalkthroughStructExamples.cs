/*
 * Input structs and state enums for each walkthrough sample, one namespace per sample. The same
 * type names repeat across namespaces, so each sample compiles with its own CharacterState and
 * PlayerCharacterInputs. A file importing two of these namespaces has to qualify the names. Every
 * struct here holds only value-type fields, such as axes, a camera rotation and button flags, so
 * passing one copies it whole.
 */
using UnityEngine;

namespace KinematicCharacterController.Walkthrough.NoClipState
{
    /// <summary>
    /// Default is 0, so a newly declared state field starts in Default until it is set to NoClip.
    /// </summary>
    public enum CharacterState
    {
        Default,
        NoClip,
    }

    /// <summary>
    /// A default-constructed instance has every flag false, both axes at 0 and CameraRotation at
    /// (0,0,0,0), which is not Quaternion.identity.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        /// <summary>
        /// JumpHeld and CrouchHeld are stored apart from the Down and Up flags, so one instance can
        /// report a press and a held state at the same time.
        /// </summary>
        public bool JumpHeld;
        public bool CrouchDown;
        public bool CrouchUp;
        public bool CrouchHeld;
        public bool NoClipDown;
    }
}

namespace KinematicCharacterController.Walkthrough.ClimbingLadders
{
    /// <summary>
    /// This CharacterState lives in its own namespace, so its values do not implicitly convert to
    /// the NoClip sample's enum even where the member names match.
    /// </summary>
    public enum CharacterState
    {
        Default,
        Climbing,
    }

    /// <summary>
    /// Anchoring is 0, so a default ClimbingState is Anchoring.
    /// </summary>
    public enum ClimbingState
    {
        Anchoring,
        Climbing,
        DeAnchoring,
    }

    /// <summary>
    /// ClimbLadder is the only flag here beyond the shared jump and crouch set.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
        public bool ClimbLadder;
    }
}

namespace KinematicCharacterController.Walkthrough.SwimmingState
{
    public enum CharacterState
    {
        Default,
        Swimming,
    }

    /// <summary>
    /// Same fields as the NoClip sample's inputs, minus NoClipDown.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool JumpHeld;
        public bool CrouchDown;
        public bool CrouchUp;
        public bool CrouchHeld;
    }
}

namespace KinematicCharacterController.Walkthrough.MultipleMovementStates
{
    /// <summary>
    /// There is only one member, so code that switches on this enum has a single named case.
    /// </summary>
    public enum CharacterState
    {
        Default,
    }

    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }
}

namespace KinematicCharacterController.Walkthrough.ChargingState
{
    public enum CharacterState
    {
        Default,
        Charging,
    }

    /// <summary>
    /// ChargingDown is this sample's only addition to the shared jump and crouch inputs.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
        public bool ChargingDown;
    }
}

namespace KinematicCharacterController.Walkthrough.BasicMovement
{
    /// <summary>
    /// Holds only the movement axes and the camera rotation, with no button flags for this sample.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
    }
}

namespace KinematicCharacterController.Walkthrough.FramePerfectRotation
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
    }
}

namespace KinematicCharacterController.Walkthrough.LandingLeavingGround
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
    }
}

namespace KinematicCharacterController.Walkthrough.SimpleJumping
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
    }
}

namespace KinematicCharacterController.Walkthrough.WallJumping
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
    }
}

namespace KinematicCharacterController.Walkthrough.DoubleJumping
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
    }
}

namespace KinematicCharacterController.Walkthrough.AddingImpulses
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
    }
}

namespace KinematicCharacterController.Walkthrough.Crouching
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }
}

namespace KinematicCharacterController.Walkthrough.OrientingArbitraryDirection
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }
}

namespace KinematicCharacterController.Walkthrough.CollisionFiltering
{
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }
}

namespace KinematicCharacterController.Walkthrough.MovingPlatform
{
    /// <summary>
    /// All fields are value types, so assigning this struct copies the whole mover state along with
    /// DirectorTime, and a stored copy is unaffected by later changes to the original.
    /// </summary>
    public struct MyMovingPlatformState
    {
        public PhysicsMoverState MoverState;
        public float DirectorTime;
    }

    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
        public Quaternion CameraRotation;
        public bool JumpDown;
        public bool CrouchDown;
        public bool CrouchUp;
    }
}

namespace KinematicCharacterController.Walkthrough.RootMotionExample
{
    /// <summary>
    /// Holds only two axes and no camera rotation, unlike every other input struct in this file.
    /// </summary>
    public struct PlayerCharacterInputs
    {
        public float MoveAxisForward;
        public float MoveAxisRight;
    }
}
