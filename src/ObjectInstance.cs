/*
 * An empty MonoBehaviour base class that InteractableObject derives from.
 */
using UnityEngine;

public class ObjectInstance : MonoBehaviour
{
  
}
