// Content: build index 4 "Generator" - RandomScene picks the layout scene of this run.
using UnityEngine;

public static class GeneratorScene
{
    /// <summary>
    /// The layout scenes RandomScene picks from. It rerolls until the pick differs from the last three runs' picks, so it
    /// needs more than three: the five layout scenes.
    /// </summary>
    public static SceneReference[] Layouts() => System.Array.ConvertAll(MansionScene.Layouts, n => new SceneReference { ScenePath = n });

    public static void Build()
    {
        var cam = Kit.Go("Generator Camera");
        cam.AddComponent<Camera>();
        Kit.Go("Random Scene").AddComponent<RandomScene>().Scenes = Layouts();
    }
}
