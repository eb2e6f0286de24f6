/*
 * UpdateFloor writes the top, bottom and border materials into slots 0 to 2 of the mesh's shared
 * material array, then assigns the array back to the renderer.
 */
using UnityEngine;

public class ModuleFloor : ModuleEntity
{
    [Header("Textures")]
    public Material FloorTex;
    public Material FloorBottomTex;
    public Material FloorBorderTex;
    [Space, Header("References")]
    public MeshRenderer FloorMesh;

    public void UpdateFloor()
    {
        var materials = FloorMesh.sharedMaterials;
        materials[0] = FloorTex;
        materials[1] = FloorBottomTex;
        materials[2] = FloorBorderTex;
        FloorMesh.sharedMaterials = materials;
    }
}
