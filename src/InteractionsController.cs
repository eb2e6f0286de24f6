/*
 * Holds an active flag that raises OnActiveStateChange whenever Active is set. In Awake it
 * registers itself as PickupsController on an optional camera obstacle and an optional cullable
 * entity.
 */
using StackableDecorator;
using UnityEngine;
using UnityEngine.Events;

public class InteractionsController : MonoBehaviour
{
    [SerializeField]
    bool active = true;
    public bool Active
    {
        get => active;
        // Fires the event on every assignment, even when the value does not change.
        set
        {
            active = value;
            ChangeActiveState();
        }
    }

    [Space] public bool UseCameraObstacle;
    [StackableField][ShowIf("$UseCameraObstacle")] public CameraObstacle CamObstacle;
    [Space] public bool UseCullableEntity;
    [StackableField][ShowIf("$UseCullableEntity")] public CullableEntity CullableEntity;

    void Awake()
    {
        // The referenced component must be assigned whenever its toggle is on.
        if (UseCameraObstacle)
        {
            CamObstacle.PickupsController = this;
        }
        if (UseCullableEntity)
        {
            CullableEntity.PickupsController = this;
        }
    }

    public UnityEvent<bool> OnActiveStateChange;
    void ChangeActiveState()
    {
        OnActiveStateChange?.Invoke(active);
    }
}
