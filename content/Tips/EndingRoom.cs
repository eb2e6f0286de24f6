// Content: the mansion's last room, the chapel: Catherine, whose cutscene's scream ends the game (CatherineEnd and its events).
using System;
using MireZo;
using UnityEngine;

public static class EndingRoom
{
    /// <summary>Seconds into the scream at which the face changes and the game ends (the cutscene's audio events).</summary>
    public const float FaceTime = 1f, EndTime = 2.5f;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register() => MansionRooms.Extra.Add(Build);

    static void Build(Mansion m)
    {
        var chapel = m.Room("Chapel", 6f, 8f, 0);
        var library = m.Rooms.Find(r => r.name == "Library");
        var way = Array.Find(new[] { Side.East, Side.West, Side.South, Side.North }, s => !m.HasDoor(library, s) && !m.HasDoor(chapel, Mansion.Opposite(s)));
        DoorEntity door;
        if (m.HasDoor(library, way)) door = m.Attach(chapel);
        else { m.Join(library, way, chapel, Mansion.Opposite(way)); door = Mansion.DoorOf(chapel, Mansion.Opposite(way)); }

        // Catherine stands a step inside the door, facing whoever comes in.
        var root = chapel.Root.transform;
        var inward = -door.transform.forward;
        if (Vector3.Dot(inward, root.position - door.transform.position) < 0f) inward = -inward;
        var go = Kit.Go("Catherine", root);
        go.layer = 10;
        go.transform.position = door.transform.position + inward * 1.6f;
        go.transform.rotation = Quaternion.LookRotation(-inward);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.6f, 1.7f, 0.6f);
        box.center = new Vector3(0, 0.85f, 0);

        var end = go.AddComponent<CatherineEnd>();
        end.Scream = PlayerPrefab.Sound("Catherine Scream");
        end.Rndr = Kit.Add<SkinnedMeshRenderer>("Catherine Mesh", go.transform);
        end.Rndr.sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "Catherine Body" }, new Material(Shader.Find("Standard")) { name = "Catherine Face" } };
        end.ScreamFace = new Material(Shader.Find("Standard")) { name = "Catherine Scream Face" };

        // The scream: an animation whose audio events are MLPAS custom play methods of CatherineEnd.
        var anim = go.AddComponent<Animator>();
        anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        var c = new RuntimeAnimatorController { name = "Catherine" };
        c.AddState("Idle", 2f, true).isDefault = true;
        c.AddState("Scream", 4f, false, 0, new AnimationEvent { time = FaceTime, functionName = "ChangeFace" }, new AnimationEvent { time = EndTime, functionName = "EndGame" });
        anim.runtimeAnimatorController = c;
        var sfx = go.AddComponent<MLPASAnimatorSFXController>();
        sfx.TargetAnimator = anim;
        sfx.RegisterCustomMethod(end.ChangeFace);
        sfx.RegisterCustomMethod(end.EndGame);

        // The cutscene: the camera on her face; it starts the scream and is ended by EndGame.
        var point = Kit.Go("Ending Camera", go.transform).transform;
        point.localPosition = new Vector3(0.3f, 1.6f, 1.4f);
        point.rotation = Quaternion.LookRotation(go.transform.TransformPoint(new Vector3(0, 1.5f, 0)) - point.position);
        var cine = Kit.Add<Cinematic>("Ending Cutscene", root);
        cine.CinematicLength = 10f;
        cine.CinematicBars = true;
        cine.CameraStates = new[] { new Cinematic.CameraState { Point = point, FOV = 40f } };
        Kit.Normalize(cine);
        cine.OnStart.AddListener(() => anim.Play("Scream"));
        end.Cutscene = cine;

        var io = go.AddComponent<InteractableObject>();
        io.InspectObject = false;
        io.ExecuteEventsOneTime = true;
        Kit.Normalize(io);
        io.InteractionIcon = Sprites.Blank("Catherine Icon");
        io.OnInteract.AddListener(cine.StartCinematic);
    }
}
