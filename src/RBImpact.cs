/*
 * Invokes ImpactEvent when the non-kinematic body hits an object on layer 9 with nonzero relative
 * speed; with PlayOnlyOneTime set, only the first such hit fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class RBImpact : MonoBehaviour
{
    public UnityEngine.Rigidbody RB;
    public bool PlayOnlyOneTime = true;
    [Space]
    public UnityEvent ImpactEvent;
    bool oneTime;

    private void OnCollisionEnter(UnityEngine.Collision _collision)
    {
        if (RB.isKinematic == false && _collision.gameObject.layer == 9)
        {
            if (_collision.relativeVelocity.magnitude > 0f)
            {
                if (!PlayOnlyOneTime || (PlayOnlyOneTime && !oneTime))
                {
                    ImpactEvent?.Invoke();
                    oneTime = true;
                }
            }
        }
    }
}
