// Content: the debug-mode pieces of the layout scene: the player camera's fly camera and the debug console (DebugConsoleController).
using UnityEngine;

public static class DebugContent
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register()
    {
        PlayerPrefab.Extras.Add(FlyCamera);
        MansionRooms.Extra.Add(Console);
    }

    // The fly camera object under the game camera: its own camera and the FlyCamera mover.
    static void FlyCamera(PlayerBehaviour p)
    {
        var go = p.GameCamera.FlyCameraGO;
        go.AddComponent<Camera>();
        go.AddComponent<FlyCamera>();
    }

    // A scene object of the layout scene: the console canvas and panel it shows and hides.
    static void Console(Mansion m)
    {
        var go = Kit.Go("Debug Console");
        var console = go.AddComponent<DebugConsoleController>();
        var canvas = Kit.Ui("Console Canvas", go.transform).AddComponent<Canvas>();
        canvas.enabled = false;
        var panel = Kit.Ui("Console Panel", canvas.transform, false);
        Kit.Text("Title", panel.transform, "Debug console");
        console.components = new Behaviour[] { canvas };
        console.gos = new[] { panel };
    }
}
