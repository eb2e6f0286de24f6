/*
 * Describes one piece of a CullableWall. It holds the renderers the wall fades through its shared
 * property block, an optional UnityEvent raised when the wall fully fades or returns, and pickups
 * whose visuals follow that event. The wall writes Culled and CompleteCulled on every transparency
 * change, and this component only stores them. In this class, Forward and the offsets are read
 * only to draw the selection gizmo.
 */
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.Events;
using StackableDecorator;

public class CullableEntity : MonoBehaviour
{
    [HideInInspector]
    public CullableWall cullableWall;   
    public bool OverrideForward;
    [StackableField]
    [ShowIf("$OverrideForward")]
    public Vector3 Forward;

    public Vector3 LocalOffset;
    public Vector3 GlobalOffset;
    [Space]
    public Renderer[] RenderersToCull;
    [Space]
    public bool SendCullMessage;
    public UnityEvent<bool> CullEvent;

    [HideInInspector]
    public bool Culled;
    [HideInInspector]
    public bool CompleteCulled;
	[HideInInspector]
	public bool CullPickups;
	[HideInInspector]
	public List<PickableObject> PickupsToCull;
	bool pickupsHidden;
	[HideInInspector]
	public InteractionsController PickupsController;

	public void CullPickupsCall(bool _cull)
	{
		if (!CullPickups) return;
		// Visuals are written only when the requested state differs from the stored one, so
		// repeated calls do nothing.
		if (pickupsHidden != _cull)
		{
			pickupsHidden = _cull;
			for (int i = 0; i < PickupsToCull.Count; i++)
			{
				PickupsToCull[i].Visual.SetActive(!pickupsHidden);
			}
		}
	}

    void OnDrawGizmosSelected()
    {
        if (OverrideForward)
        {
            Vector3 axis = transform.TransformDirection(Forward.normalized);
            Gizmos.color = Color.clear;
            // The colour is blue when z dominates and red when x dominates. Green overrides both
            // when |y| exceeds 0.5. When x and z are equal the colour stays clear.
            if (Mathf.Abs(axis.z) > 0 && (Mathf.Abs(axis.z) > Mathf.Abs(axis.x)))
            {
                Gizmos.color = Color.blue;
            }
            else if (Mathf.Abs(axis.x) > 0 && (Mathf.Abs(axis.x) > Mathf.Abs(axis.z)))
            {
                Gizmos.color = Color.red;
            }
            if (Mathf.Abs(axis.y) > 0.5f)
            {
                Gizmos.color = Color.green;
            }

            // LocalOffset is scaled per component by the axis, so an axis along x uses only
            // LocalOffset.x. This sphere sits 0.5 further along the axis than the yellow one,
            // which shows the direction.
            Gizmos.DrawWireSphere(transform.position + new Vector3(axis.x * LocalOffset.x, axis.y * LocalOffset.y, axis.z * LocalOffset.z) + GlobalOffset + axis * 0.5f, 0.1f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + new Vector3(axis.x * LocalOffset.x, axis.y * LocalOffset.y, axis.z * LocalOffset.z) + GlobalOffset, 0.1f);
        }
        else
        {
            Gizmos.DrawWireSphere(transform.position + new Vector3(transform.forward.x * LocalOffset.x, transform.forward.y * LocalOffset.y, transform.forward.z * LocalOffset.z) + GlobalOffset, 0.1f);
        }
    }
}
