/*
 * Step handling modes; None is 0, so an unset field means None.
 */
namespace KinematicCharacterController
{
    public enum StepHandlingMethod
    {
        None,
        Standard,
        Extra,
    }
}
