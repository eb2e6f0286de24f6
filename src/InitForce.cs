/*
 * Gives the assigned Rigidbody one push along this object's forward direction at Start.
 */
using UnityEngine;

public class InitForce : MonoBehaviour
{
    public Rigidbody rb;

    public float force = 10;

    private void Start()
    {
        rb.AddForce(transform.forward * force);
    }
}
