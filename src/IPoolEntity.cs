using UnityEngine;
using System;

/// <summary>
/// Contract for objects reused by a pool. Activate parameters are untyped, so each implementer
/// defines their order and types.
/// </summary>
public interface IPoolEntity
{
    /// <summary>
    /// Activates this pool entity. It and should be implemented as Enable() to original Unity Behavior
    /// </summary>
    void Activate(params object[] parameters);
    /// <summary>
    /// Deactivates this pool entity. It and should be implemented as Disable() to original Unity Behavior
    /// </summary>
    void Deactivate();
    GameObject GO { get; }
    Transform Trf { get; }
    float DeactivateTime { get; }
    /// <summary>
    /// Set by the entity pool on Activation time
    /// </summary>
    /// <value>The active timer.</value>
    float ActiveTimer { get; set; }
    Type EntityType();
}
