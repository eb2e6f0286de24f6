/*
 * Abstract component base for enemy states. Subclasses supply a state type, a name and animation
 * settings (clip name, layer, transition length, whether to restart the same clip, additive), plus
 * Init, Enter, Stay and Exit. Owners can hook the OnEnter, OnStay and OnExit delegates, and
 * StopLayer holds ten per-layer flags, all false at first.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class EnemyState : MonoBehaviour
{
    //Reference
    [HideInInspector] public int AnimationID;
    [HideInInspector] public EnemyBehaviour behaviour;

    public enum StateType { General, Idle, Flinch, Stun, Death, None }
    public abstract StateType Type { get; }

    public abstract string StateName { get; }
    public abstract string AnimationName { get; } //animation name
    public abstract int AnimationLayer { get; } //animation layer
    public abstract float AnimationTransitionLength { get; }
    public abstract bool ResetSameAnimation { get; }
    public abstract bool Additive { get; }

    public UnityAction OnExit;
    public UnityAction OnEnter;
    public UnityAction OnStay;

    [HideInInspector] public bool[] StopLayer = new bool[10];

    [HideInInspector] public bool init; //used when start animation in settings is enabled

    public abstract void Init();
    public abstract void Enter();
    public abstract void Stay();
    public abstract void Exit();
}
