/*
 * Draws an editor-only padlock gizmo: a white sphere and the mesh, overdrawn translucent blue,
 * spinning about y.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class Gizmos3D : MonoBehaviour
{
    private float rot;

    public Mesh Padlock;

    private void OnDrawGizmos()
    {
        if (Padlock != null)
        {
            Vector3 rotation = transform.rotation.eulerAngles;
            rotation.y = rot;

            Gizmos.color = Color.white;
            Gizmos.DrawSphere(transform.position, 0.1f);

            Gizmos.color = Color.black;
            Gizmos.DrawMesh(Padlock, transform.position, Quaternion.Euler(rotation));

            Color bla = Color.blue;
            bla.a = 0.8f;

            Gizmos.color = bla;
            Gizmos.DrawMesh(Padlock, transform.position, Quaternion.Euler(rotation));

            // rot advances per gizmo redraw, not per second, so the spin speed depends on how
            // often the editor repaints.
            rot += 0.8f;
            rot = Mathf.Repeat(rot, 359);
        }
    }
}
