/*
 * Holds per-entity editor data that ModuleFloor and ModuleWall inherit: a name, an editor layer,
 * position and collision offsets, and optional custom bounds.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class ModuleEntity : MonoBehaviour
{
    public string EntityName;

    [Space]
    public RoomEditor.RoomEditorLayers Layer;

    [Space]
    public Vector3 EditorPositionOffset;
    [Space, UnityEngine.Serialization.FormerlySerializedAs("SpacePosOffset")]
    public float EditorCollisionOffset;

    [Space]
    public Collider CustomBounds;
}
