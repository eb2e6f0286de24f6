/*
 * Fades a wall's entity renderers to fully transparent when the camera is on the far side of the
 * wall and at least one of three line casts toward it misses layer 27. It can also fade a
 * generated black fog-of-war quad depending on which side the player is on. Update caches the
 * camera and player transforms on its first frame, then decides each frame whether the wall is
 * culled. It hands the change to Cull, a 0.15 s tween, or InstantCull. Both drive Transparency,
 * whose setter pushes one shared property block into every entity and raises their events. The
 * points and direction come from OnValidate in the editor. WallFOW must run before FOWUpdate does
 * anything.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using StackableDecorator;

public class CullableWall : MonoBehaviour
{
    public List<CullableEntity> CullableEntities = new List<CullableEntity>();
    /// <summary>
    /// rndr and mesh are read only by OnValidate, and only when this is set.
    /// </summary>
    public bool AutoAssignDirection;
    [StackableField]
    [ShowIf("$AutoAssignDirection")]
    public Renderer rndr;
    [StackableField]
    [ShowIf("$AutoAssignDirection")]
    public MeshFilter mesh;
    /// <summary>
    /// UpdateValues works like a one-shot button: OnValidate recomputes the values, then clears it.
    /// </summary>
    [Space]
    [StackableField]
    [ShowIf("$AutoAssignDirection")]
    public bool UpdateValues;
    public bool ShowValues;
    [StackableField]
    [ShowIf("$ShowValues")]
    public Vector3 direction;
    [StackableField]
    [ShowIf("$ShowValues")]
    public Vector3 wallPosition;
    [StackableField]
    [ShowIf("$ShowValues")]
    public Vector3 StartPoint;
    [StackableField]
    [ShowIf("$ShowValues")]
    public Vector3 EndPoint;
    [StackableField]
    [ShowIf("$ShowValues")]
    public Vector3 CenterPoint;
    /// <summary>
    /// The BlackFOW points are read only by WallFOW, as the two ends of the quad.
    /// </summary>
    [HideInInspector]
    public Vector3 BlackFOWStartPoint;
    [HideInInspector]
    public Vector3 BlackFOWEndPoint;
    [StackableField]
    [ShowIf("$ShowValues")]
    public bool negative;
    [StackableField]
    [ShowIf("$ShowValues")]
    public DirectionEnum directionEnum;
    public enum DirectionEnum
    {
        Forward, Right, Up,
    }
    /// <summary>
    /// Assigning through Direction snaps and classifies the vector via SetDirectionEnum. Writing
    /// the field directly skips that step.
    /// </summary>
    public Vector3 Direction
    {
        get { return direction; }
        set 
		{ 
			direction = value;
			SetDirectionEnum();
		}
    }

    bool culled;
    public float Transparency
    {
        get { return transparency; }
        // The material is updated before the field, so inside UpdateTransparencyMaterial the field
        // still holds the previous value that entity.Culled is compared against.
        set
        {
            UpdateTransparencyMaterial(value);
            transparency = value;
        }
    }
    bool cache;
    bool inSight;
    Transform cameraTrf;
    Transform playerTrf;
    CameraController cam;
    float transparency;
    public MaterialPropertyBlock MatPropertyBlock
    {
        get { return materialPropertyBlock; }
        set { materialPropertyBlock = value; }
    }
    MaterialPropertyBlock materialPropertyBlock;

    void UpdateTransparencyMaterial(float _newValue)
    {
        materialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, _newValue);
        // Any value below 1 counts as a complete cull. Example: a tween from 1 to 0 whose first
        // step is 0.93 raises CullEvent(true) once. CompleteCulled then stays true until the value
        // is back at 1.
        bool toggle = _newValue < 1f;
        for (int i = 0; i < CullableEntities.Count; i++)
        {
            CullableEntity entity = CullableEntities[i];
            for (int j = 0; j < entity.RenderersToCull.Length; j++)
            {
                entity.RenderersToCull[j].SetPropertyBlock(materialPropertyBlock);
            }
            if (entity.SendCullMessage)
            {
                // Events fire only on a change of CompleteCulled, never on every step of the
                // tween.
                if (!entity.CompleteCulled && toggle)
                {
                    entity.CullEvent?.Invoke(true);
                }
                else if (entity.CompleteCulled && !toggle)
                {
                    entity.CullEvent?.Invoke(false);
                }
            }
			if (entity.CullPickups)
			{
				if (!entity.CompleteCulled && toggle)
				{
					entity.CullPickupsCall(true);
				}
				else if (entity.CompleteCulled && !toggle)
				{
					entity.CullPickupsCall(false);
				}
			}
            // Culled is true only while fading further out. Example: old 0.6, new 0.4 gives true.
            // A steady or rising value gives false.
            entity.Culled = transparency > _newValue;
            entity.CompleteCulled = toggle;
        }
    }
    bool useFOW;
    /// <summary>
    /// The setter stores the value first and then writes the block, which needs the quad renderer
    /// that WallFOW creates.
    /// </summary>
    public float BlackFOWTransparency
    {
        get { return blackFowTransparency; }
        set
        {
            blackFowTransparency = value;
            UpdateFOWTransparencyMaterial();
        }
    }
    bool culledBlackFOW;
    Renderer blackFowMesh;
    float blackFowTransparency;
    MaterialPropertyBlock blackFowMaterialPropertyBlock;
    void UpdateFOWTransparencyMaterial()
    {
        blackFowMaterialPropertyBlock.SetFloat(MasterManager.TransparencyShaderID, blackFowTransparency);
        blackFowMesh.SetPropertyBlock(blackFowMaterialPropertyBlock);
    }
    /// <summary>
    /// Classifies a unit axis vector (Unity's == tolerates tiny float error) and snaps the vector
    /// to that exact axis. negative keeps the sign. Example: (-1,0,0) gives Right, negative true,
    /// and direction stays (-1,0,0). Any other vector leaves directionEnum and negative unchanged.
    /// </summary>
    void SetDirectionEnum()
    {
        if (direction == Vector3.forward || direction == -Vector3.forward)
        {
            directionEnum = DirectionEnum.Forward;
            negative = direction == -Vector3.forward;
            direction = Vector3.forward;
            if (negative)
            {
                direction *= -1f;
            }
        }
        if (direction == Vector3.right || direction == -Vector3.right)
        {
            directionEnum = DirectionEnum.Right;
            negative = direction == -Vector3.right;
            direction = Vector3.right;
            if (negative)
            {
                direction *= -1f;
            }
        }
        if (direction == Vector3.up || direction == -Vector3.up)
        {
            directionEnum = DirectionEnum.Up;
            negative = direction == -Vector3.up;
            direction = Vector3.up;
            if (negative)
            {
                direction *= -1f;
            }
        }
    }

    void OnValidate()
    {
        if (UpdateValues)
        {
            if (AutoAssignDirection)
            {
                // The bounds centre is the plane for the camera-side test in Update.
                wallPosition = rndr.bounds.center;

                // Averages the bounds minimum and centre on the XZ plane and normalizes the
                // result, giving a unit vector measured from the world origin. StartPoint moves
                // 0.1 units against it. rangePoint2 does the same with the maximum for EndPoint.
                Vector3 rangePoint = (new Vector3(rndr.bounds.min.x, 0, rndr.bounds.min.z) + new Vector3(rndr.bounds.center.x, 0, rndr.bounds.center.z)) * 0.5f;
                rangePoint.Normalize();
                Vector3 rangePoint2 = (new Vector3(rndr.bounds.max.x, 0, rndr.bounds.max.z) + new Vector3(rndr.bounds.center.x, 0, rndr.bounds.center.z)) * 0.5f;
                rangePoint2.Normalize();

                StartPoint = rndr.bounds.min - rangePoint * 0.1f;
                EndPoint = rndr.bounds.max + rangePoint2 * 0.1f;
                // Both ends are placed 3.25 units above the bottom of the bounds, so the line
                // casts aim at that height.
                StartPoint.y = rndr.bounds.min.y + 3.25f;
                EndPoint.y = rndr.bounds.min.y + 3.25f;

                CenterPoint = (StartPoint + EndPoint) * 0.5f;

                // These shifts use the direction field's current value. The new Direction is
                // assigned only on the following lines.
                EndPoint -= direction * 0.1f;
                StartPoint -= direction * 0.1f;
                CenterPoint -= direction * 0.1f;

                // The first normal of the shared mesh, turned into world space, then snapped to an
                // axis by the Direction setter.
                Direction = transform.TransformDirection(mesh.sharedMesh.normals[0]);
            }
            UpdateValues = false;
        }
    }

    void Awake()
    {
        transparency = 1f;
        blackFowTransparency = 1f;
        // Both blocks must exist before any Transparency or BlackFOWTransparency write.
        materialPropertyBlock = new MaterialPropertyBlock(); 
        blackFowMaterialPropertyBlock = new MaterialPropertyBlock();
    }

    void OnDrawGizmosSelected()
    {

        Vector3 axis = Direction.normalized;
        Gizmos.color = Color.clear;
        if (Mathf.Abs(axis.z) > 0 && (Mathf.Abs(axis.z) > Mathf.Abs(axis.x)))
        {
            Gizmos.color = Color.blue;
        }
        else if (Mathf.Abs(axis.x) > 0 && (Mathf.Abs(axis.x) > Mathf.Abs(axis.z)))
        {
            Gizmos.color = Color.red;
        }
        if (Mathf.Abs(axis.y) > 0.5f)
        {
            Gizmos.color = Color.green;
        }

        Gizmos.DrawWireSphere(wallPosition, 0.25f);
    }
    void Update()
    {
        // MasterManager.Scene.Player must exist by this component's first Update.
        if (!cache)
        {
            cache = true;
            cam = MasterManager.Scene.Player.GameCamera;
            cameraTrf = cam.ThisTransform;
			playerTrf = MasterManager.Scene.Player.ThisTransform;
        }
        bool usingCutscene = MasterManager.Scene.Player.UsingCameraAnchor;
		// True only on the first frame after camera-anchor use ends.
		bool instantCull = lastPlayerCutscene && !usingCutscene;
        // A door entry runs the test even during camera-anchor use.
        if (!usingCutscene || MasterManager.Scene.enterDoor)
        {
            // The normalized vector is halved, so each cast starts 0.5 units from the camera
            // toward CenterPoint.
            Vector3 gLook = (CenterPoint - cameraTrf.position).normalized;
            gLook.x *= 0.5f;
            gLook.y *= 0.5f;
            gLook.z *= 0.5f;
            int wallLayerMask = 1 << 27;
            // inSight is true only if all three casts hit something on layer 27. A single clear
            // path to the centre or either end is enough to allow culling.
            inSight = Physics.Linecast(cameraTrf.position + gLook, CenterPoint, wallLayerMask) && Physics.Linecast(cameraTrf.position + gLook, StartPoint, wallLayerMask) && Physics.Linecast(cameraTrf.position + gLook, EndPoint, wallLayerMask);
            bool toggle = false;
            switch (directionEnum)
            {
                case DirectionEnum.Forward:
                    // The wall culls when the camera is below wallPosition on the axis (above it
                    // when negative) and a path is clear. Example: Forward, wall z 4, camera z 1
                    // gives toggle true.
                    if ((!negative && cameraTrf.position.z < wallPosition.z && !inSight) || (negative && cameraTrf.position.z > wallPosition.z && !inSight))
                    {
                        toggle = true;
                    }
                    break;
                case DirectionEnum.Right:
                    if ((!negative && cameraTrf.position.x < wallPosition.x && !inSight) || (negative && cameraTrf.position.x > wallPosition.x && !inSight))
                    {
                        toggle = true;
                    }
                    break;
                case DirectionEnum.Up:
                    if ((!negative && cameraTrf.position.y < wallPosition.y && !inSight) || (negative && cameraTrf.position.y > wallPosition.y && !inSight))
                    {
                        toggle = true;
                    }
                    break;
            }
            if (toggle)
            {
                if (!culled)
                {
					culled = true;
					// Normally the wall fades. Right after an anchor ends, or during a door entry,
					// it snaps instead.
					if (!instantCull && !MasterManager.Scene.enterDoor)
					{
						Cull(culled);
					}
					else
					{
						InstantCull(culled);
					}
                }
            }
            else
            {
                // Un-culling always uses the timed fade.
                if (culled == true)
                {
                    culled = false;
                    Cull(culled);
                }
            }
        }
        else
        {
			// During camera-anchor use without a door entry, the wall snaps back to opaque.
			if (!instantCull && !MasterManager.Scene.enterDoor)
			{
				InstantCull();
			}
			else
			{
				InstantCull(true);
			}
        }
		// Recorded after the test so the next frame can detect the anchor ending.
		lastPlayerCutscene = MasterManager.Scene.Player.UsingCameraAnchor;
        FOWUpdate();
    }
    void FOWUpdate()
    {
        // Does nothing until WallFOW has built the quad.
        if (!useFOW) return;
        bool toggle = false;
        // Same dominant-axis test as CameraObstacle, with a 0.2 margin. Example: Direction
        // (0,0,1), centre z 5, player z 4.9 > 4.8 → fog fades. A mostly vertical Direction matches
        // no branch.
        if (Direction.z > 0.5f)
        {
			if (playerTrf.position.z > CenterPoint.z - 0.2f)
            {
                toggle = true;
            }
        }
        else if (Direction.z < -0.5f)
        {
			if (playerTrf.position.z < CenterPoint.z + 0.2f)
            {
                toggle = true;
            }
        }
        else if (Direction.x > 0.5f)
        {
			if (playerTrf.position.x > CenterPoint.x - 0.2f)
            {
                toggle = true;
            }
        }
        else if (Direction.x < -0.5f)
        {
			if (playerTrf.position.x < CenterPoint.x + 0.2f)
            {
                toggle = true;
            }
        }
        if (toggle)
        {
            if (!culledBlackFOW)
            {
                culledBlackFOW = true;
                FOWBlackCull(culledBlackFOW);
            }
        }
        else
        {
            if (culledBlackFOW == true)
            {
                culledBlackFOW = false;
                FOWBlackCull(culledBlackFOW);
            }
        }
    }
	/// <summary>
	/// Stops any fade and sets culled and Transparency together, so the two stay consistent.
	/// </summary>
	void InstantCull(bool _cull = false)
	{
		DOTween.Kill(this, false);
		culled = _cull;
		Transparency = _cull ? 0f : 1f;
	}
    void Cull(bool _cull)
    {
        DOTween.Kill(this, false);
		// The tween id is this component, so Kill(this) stops only wall fades. The fog tween uses
		// blackFowMesh as its id.
		DOTween.To(() => Transparency, x => Transparency = x, _cull ? 0f : 1f, 0.15f).SetId(this);
    }
    void FOWBlackCull(bool _cull)
    {
        DOTween.Kill(blackFowMesh, false);
        DOTween.To(() => BlackFOWTransparency, x => BlackFOWTransparency = x, _cull ? 0f : 1f, 0.2f).SetId(blackFowMesh);
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(CenterPoint, 0.25f);
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(StartPoint, 0.25f);
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(EndPoint, 0.25f);
    }
    /// <summary>
    /// Builds a world-space quad between the BlackFOW points, reaching 4 units below and above
    /// them. For every direction except -right and forward the ends are swapped, which reverses the
    /// triangles' winding and so which side of the quad faces front.
    /// </summary>
    public void WallFOW()
    {
        //Generar El nuevo Objeto
        GameObject newObject = new GameObject("FOW");
        //Generar su MeshRenderer
        MeshRenderer meshR = newObject.AddComponent<MeshRenderer>();
        meshR.sharedMaterial = MasterManager.WallFOWBlackMat;
        //Generar su MeshFilter
        MeshFilter meshF = newObject.AddComponent<MeshFilter>();
        //Crear el Objeto Mesh
        Mesh mesh = new Mesh();
        //Variables temporales
        Vector3 PointStart = BlackFOWStartPoint;
        Vector3 PointEnd = BlackFOWEndPoint;
        //Generar los 4 vertices
        if (direction == -Vector3.right || direction == Vector3.forward)
        {
            Vector3[] newVertices = new Vector3[]
            {
                PointStart - Vector3.up * 4,
                PointEnd - Vector3.up * 4,
                PointStart + Vector3.up * 4,
                PointEnd + Vector3.up * 4,
            };
            mesh.vertices = newVertices;
        }
        else
        {
            Vector3[] newVertices = new Vector3[]
            {
                PointEnd - Vector3.up * 4,
                PointStart - Vector3.up * 4,
                PointEnd + Vector3.up * 4,
                PointStart + Vector3.up * 4,
            };
            mesh.vertices = newVertices;
        }
        //Ordenar los vertices 
        int[] trings = new int[]
        {
            // first triangle
            0,2,1,
            // second triangle
           2, 3, 1
        };
        mesh.triangles = trings;
        //añadir normales
        Vector3[] normals = new Vector3[]
        {
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
            -Vector3.forward,
        };
        mesh.normals = normals;
        //Añadir coordenadas de la textura
        Vector2[] uv = new Vector2[]
        {
            new Vector2(0,0),
            new Vector2(1,0),
            new Vector2(0,1),
            new Vector2(1,1),
        };
        mesh.uv = uv;
        //Añadir el Objeto Mesh recien creado a el Filter
        meshF.mesh = mesh;
        //Colocar el Objeto en el lugar respectivo
        newObject.transform.parent = transform;
        // Vertices are in world coordinates, so the quad keeps a world pose at zero with no
        // rotation while parented under this transform.
        newObject.transform.position = Vector3.zero;
        newObject.transform.rotation = Quaternion.identity;
        
        // FOWUpdate needs both useFOW and blackFowMesh, so both are set only after the quad
        // exists.
        useFOW = true;
        blackFowMesh = meshR;
    }
	bool lastPlayerCutscene;
}
