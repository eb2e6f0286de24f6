/*
 * Links wall modules into chains and sets up each chain's culling geometry. FindForNeighborWalls
 * scans a list for walls facing the same way within 2.3 units. It records the one further along
 * the world axis as NextWall and the other as PreviousWall, and reports whether any was found.
 * FindAndSetWallChilds follows NextWall links from a wall to the chain's end, giving each wall the
 * same parent. At the end it writes end, center and fog points into the parent's CullableWall and
 * calls WallFOW. UpdateWall applies materials and the trim choice.
 */
using System.Collections.Generic;
using UnityEngine;


public class ModuleWall : ModuleEntity
{
    [Space, Header("Textures")]
    public Material BottomTex;
    public Material TopTex;
    public Material BigTrimTex;
    public Material SmallTrimTex;
    [Space, Header("References")]
    public MeshRenderer SmallTrimMesh;
    public MeshRenderer BigTrimMesh;
    public MeshRenderer BottomWallMesh;
    public MeshRenderer[] TopWallMesh;

    [Header("Trim: 0 = None, 1 = Small, 2 = Big")]
    public int Trim = 2;

    public ModuleWall PreviousWall;
    public ModuleWall NextWall;
    bool previousWall, nextWall;

    public bool WallParent;
    public ModuleWall Parent;

    public CullableWall Cull;

    public void UpdateWall()
    {
        SmallTrimMesh.sharedMaterial = SmallTrimTex;
        BigTrimMesh.sharedMaterial = BigTrimTex;
        BottomWallMesh.sharedMaterial = BottomTex;

        for (int i = 0; i < TopWallMesh.Length; i++)
            TopWallMesh[i].sharedMaterial = TopTex;

        //Trim enables
        SmallTrimMesh.enabled = (Trim == 1);
        BigTrimMesh.enabled = (Trim == 2);
    }

    public bool FindForNeighborWalls(List<ModuleWall> _walls)
    {
        bool hasSomeone = false;
        for (int i = 0; i < _walls.Count; i++)
        {
            var currentWall = _walls[i];

            //Skip itself
            if (currentWall == this)
                continue;

            //Not same direction walls
            if (currentWall.transform.forward != transform.forward)
                continue;

            //Too far for a wall
            if (MathTools.Distance(transform.position, currentWall.transform.position) >= 2.3f)
                continue;


            hasSomeone = true;

            //Same direction walls

            //Same x position walls
            if (Mathf.Abs(transform.forward.z) > 0.5f)
            {
                if (currentWall.transform.position.x > transform.position.x)
                {
                    NextWall = currentWall;
                    nextWall = true;
                }
                else
                {
                    PreviousWall = currentWall;
                    previousWall = true;
                }
            }

            //Same z position walls
            else
            {
                if (currentWall.transform.position.z > transform.position.z)
                {
                    NextWall = currentWall;
                    nextWall = true;
                }
                else
                {
                    PreviousWall = currentWall;
                    previousWall = true;
                }
            }
        }

        return hasSomeone;
    }

    public void FindAndSetWallChilds(ModuleWall _parent)
    {
        //Save the wall parent
        Parent = _parent;

        //We have more walls, so no ending yet
        if (nextWall)
        {
            // NextWall links must not form a cycle, or this recursion doesn't end.
            NextWall.FindAndSetWallChilds(_parent);
            return;
        }

        //The Ending of the wall, we do the final setting
        if (Mathf.Abs(transform.forward.z) > 0.5f)
        {
            // The end point is pulled back 0.975 against the facing, shifted 0.875 along world x
            // and raised 3.25. Its z is then forced to the start point's, so the span stays
            // parallel to the axis.
            Parent.Cull.EndPoint = transform.position - (transform.forward * 0.975f) + (Vector3.right * 0.875f) + (transform.up * 3.25f);
            Parent.Cull.EndPoint.z = Parent.Cull.StartPoint.z;

            Parent.Cull.BlackFOWEndPoint = transform.position - (transform.forward * 0.975f) + (Vector3.right * 0.975f) + (transform.up * 3.25f);
        }
        else
        {
            Parent.Cull.EndPoint = transform.position - (transform.forward * 0.975f) + (Vector3.forward * 0.875f) + (transform.up * 3.25f);
            Parent.Cull.EndPoint.x = Parent.Cull.StartPoint.x;

            Parent.Cull.BlackFOWEndPoint = transform.position - (transform.forward * 0.975f) + (Vector3.forward * 0.975f) + (transform.up * 3.25f);
        }

        // The center is taken before the 0.1 shift, but all three points then move by the same
        // amount, so it stays their midpoint.
        Parent.Cull.CenterPoint = (Parent.Cull.StartPoint + Parent.Cull.EndPoint) * 0.5f;

        Parent.Cull.EndPoint -= Parent.Cull.direction * 0.1f;
        Parent.Cull.StartPoint -= Parent.Cull.direction * 0.1f;
        Parent.Cull.CenterPoint -= Parent.Cull.direction * 0.1f;

        // The fog points move 0.11 rather than 0.1, which keeps them slightly apart from the cull
        // points.
        Parent.Cull.BlackFOWEndPoint -= Parent.Cull.direction * 0.11f;
        Parent.Cull.BlackFOWStartPoint -= Parent.Cull.direction * 0.11f;

        Parent.Cull.WallFOW();
    }

    void OnDrawGizmos()
    {
        if (nextWall)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position + (transform.up * 2.5f) - (transform.forward * 0.975f), NextWall.transform.position + (transform.up * 2.5f) - (NextWall.transform.forward * 0.975f));
        }

        if (previousWall)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position + (transform.up * 2f) - (transform.forward * 0.975f), PreviousWall.transform.position + (transform.up * 2f) - (PreviousWall.transform.forward * 0.975f));
        }

        if (WallParent)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position + (transform.up * 2.25f) - (transform.forward * 0.975f), 0.25f);
        }
    }
}
