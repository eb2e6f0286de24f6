// Content: build index 3 "Intro" - the character's intro scene (IntroController), skippable; its cutscene ends in FadeEnd.
using UnityEngine;

public static class IntroScene
{
    /// <summary>Length of the intro cutscene in seconds.</summary>
    public const float Length = 12f;

    public static void Build()
    {
        var cam = Kit.Go("Intro Camera");
        cam.AddComponent<Camera>();
        var go = Kit.Go("Intro");
        var intro = go.AddComponent<IntroController>();
        intro.GameScene = new SceneReference { ScenePath = "Generator" };
        intro.HideCursor = true;
        // The cutscene is an animation whose last event hands over to the game (what the timeline did).
        var anim = go.AddComponent<Animator>();
        var c = new RuntimeAnimatorController { name = "Intro Cutscene" };
        c.AddState("Intro", Length, false, 0, new AnimationEvent { time = Length, functionName = "FadeEnd" }).isDefault = true;
        anim.runtimeAnimatorController = c;
        var canvas = Kit.Ui("Intro Canvas", null).AddComponent<Canvas>();
        Kit.LText("Subtitle", canvas.transform, "Intro_Subtitle");
    }
}
