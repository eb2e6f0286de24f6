/*
 * Abstract base for timed fear events, declaring their duration, required fear level and lifecycle
 * hooks.
 */
using UnityEngine;

public abstract class FearEvent : MonoBehaviour
{
    public abstract float Duration { get; }
    public abstract int RequiredFearLevel { get; }

    public abstract void OnStart();
    public abstract void OnUpdate();
    public abstract void OnEnd();

    public abstract void OnInit();
}
