/*
 * Abstract MonoBehaviour base with no members of its own.
 */
using UnityEngine;

public abstract class ReflectionBased : MonoBehaviour
{
}
