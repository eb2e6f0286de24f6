/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class MissingOneRestPoint : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
