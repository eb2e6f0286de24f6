/*
 * The Start and Update hooks have empty bodies, so this component adds no behaviour.
 */
using UnityEngine;

public class InteractableIndicator : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
