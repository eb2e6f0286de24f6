using System.Collections.Generic;
using DG.Tweening;
using StackableDecorator;
using UnityEngine;

#if UNITY_EDITOR
using UnityEngine.Profiling;
using UnityEditor;
#endif

public class RoomEditor : MonoBehaviour
{
    public enum RoomEditorLayers
    {
        Floor,
        Walls,
        Props,
        Entities
    }

    [ToggleLeft]
    public bool EditorConfig = false;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public RoomController Room;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public Transform TileOrigin;
    [HideInInspector]
    public bool TileOriginNULL = false;
    [HideInInspector]
    public bool RoomParentNULL = false;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public Collider GridRaycastReceiver;
    [TooltipAttribute("Only takes effects when re-selecting the editor game object")]
    [ShowIf("$EditorConfig")]
    [StackableField]
    public bool ShowRequiredParent;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public GameObject RequiredParent;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public GameObject NavMeshRef;
    public Light[] GlobalLights;
    [Space(20f)]
    public bool EnableGlobalLighting = true;
    public bool ShowGrid = true;

    [ShowIf("$EditorConfig")]
    [StackableField]
    public const float TileSize = 1.95f;

    [Space]
    [ShowIf("$EditorConfig")]
    [StackableField]
    public GameObject CurrentTileGO;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public RoomEditorLayers Layer;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public bool AlignToGrid;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public bool SmallGrid = false;
    [ShowIf("$EditorConfig")]
    [StackableField]
    public bool FreeMovement = false;

    [HideInInspector]
    public GameObject PrevTileGO;
    [HideInInspector]
    public GameObject VisualPreviewGO;
    [HideInInspector]
    public bool VisualGONULL;

    [Space]
    [Header("Floor Textures")]
    public Material FloorTex;
    private Material prevFloorTex;
    public Material FloorBottomTex;
    private Material prevFloorBottomTex;
    public Material FloorBorderTex;
    private Material prevFloorBorderTex;
    [Space]
    [Header("Wall Textures")]
    public Material BottomTex;
    private Material prevBottomTex;
    public Material TopTex;
    private Material prevTopTex;
    public Material BigTrimTex;
    private Material prevBigTrimTex;
    public Material SmallTrimTex;
    private Material prevSmallTrimTex;
    [Space(20f)]
    [Header("Room Specifics")]
    public string RoomName = "New Room";

    [Space]
    [Header("Trim: 0 = None, 1 = Small, 2 = Big")]
    public int WallTrim = 2;
    private int prevWallTrim = 2;

    [Space]
    public List<ModuleEntity> Entities = new List<ModuleEntity>();
    [HideInInspector]
    public Vector3 objectToMoveLastPos;
    [HideInInspector]
    public Quaternion objectToMoveLastRot;

    private void OnValidate()
    {
        TileOriginNULL = TileOrigin == null;

        RoomParentNULL = Room == null;

        for (int a = 0; a < GlobalLights.Length; a++)
        {
            GlobalLights[a].enabled = EnableGlobalLighting;
        }

        if (FloorTex != prevFloorTex || FloorBottomTex != prevFloorBottomTex || FloorBorderTex != prevFloorBorderTex 
            || BottomTex != prevBottomTex || TopTex != prevTopTex || BigTrimTex != prevBigTrimTex || SmallTrimTex != prevSmallTrimTex 
            || WallTrim != prevWallTrim)
        {
            for (int i = 0; i < Entities.Count; i++)
            {
                if (Entities[i] != null)
                {
                    if(Entities[i].Layer == RoomEditorLayers.Walls)
                    {
                        UpdateWall(Entities[i]);
                    }
                    else if(Entities[i].Layer == RoomEditorLayers.Floor)
                    {
                        UpdateFloor(Entities[i]);
                    }
                }
            }

            if (VisualPreviewGO != null)
            {
                if (VisualPreviewGO.GetComponent<ModuleWall>() != null)
                {
                    UpdateWall(VisualPreviewGO.GetComponent<ModuleWall>());
                }
                if (VisualPreviewGO.GetComponent<ModuleFloor>() != null)
                {
                    UpdateFloor(VisualPreviewGO.GetComponent<ModuleFloor>());
                }
            }

            prevFloorTex = FloorTex;
            prevFloorBottomTex = FloorBottomTex;
            prevFloorBorderTex = FloorBorderTex;
            prevBottomTex = BottomTex;
            prevTopTex = TopTex;
            prevBigTrimTex = BigTrimTex;
            prevSmallTrimTex = SmallTrimTex;
            prevWallTrim = WallTrim;
        }
    }

    public void UpdateWall(ModuleEntity _ent)
    {
        ModuleWall _wall = _ent as ModuleWall;
        if (_wall)
        {
            _wall.BottomTex = BottomTex;
            _wall.TopTex = TopTex;
            _wall.BigTrimTex = BigTrimTex;
            _wall.SmallTrimTex = SmallTrimTex;
            _wall.Trim = WallTrim;
            _wall.UpdateWall();
        }
    }

    public void UpdateFloor(ModuleEntity _ent)
    {
        ModuleFloor _floor = _ent as ModuleFloor;
        if (_floor)
        {
            _floor.FloorTex = FloorTex;
            _floor.FloorBottomTex = FloorBottomTex;
            _floor.FloorBorderTex = FloorBorderTex;
            _floor.UpdateFloor();
        }
    }

    public void OnSelected()
    {
        if (Room == null)
        {
            return;
        }

        Entities.Clear();

        foreach (var ent in Room.gameObject.GetComponentsInChildren<Transform>(true))
        {
            if (ent.gameObject.activeInHierarchy && ent.TryGetComponent(out ModuleEntity module))
            {
                Entities.Add(module);
            }
        }
    }
}
