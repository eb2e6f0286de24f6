using UnityEngine;

/// <summary>
/// The only member is one static field.
/// </summary>
public class EditorScreenshot : MonoBehaviour
{
    static int s;
}
