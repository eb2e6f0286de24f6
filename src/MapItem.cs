/*
 * Holds the background and icon images of one map marker, active by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItem : MonoBehaviour
{
    public Image Support;
    public Image Icon;

    [HideInInspector] public bool Active = true;
}
