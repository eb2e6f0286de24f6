// Content: build index 4 "Generator" - RandomScene picks the layout scene of this run.
using UnityEngine;

public static class GeneratorScene
{
    /// <summary>
    /// The layouts RandomScene picks from. RandomScene rerolls until the pick differs from the last three runs' picks,
    /// so it needs more than three entries; the one layout scene stands in each of them.
    /// </summary>
    public static SceneReference[] Layouts()
    {
        var l = new SceneReference[5];
        for (int i = 0; i < l.Length; i++) l[i] = new SceneReference { ScenePath = "Mansion" };
        return l;
    }

    public static void Build()
    {
        var cam = Kit.Go("Generator Camera");
        cam.AddComponent<Camera>();
        Kit.Go("Random Scene").AddComponent<RandomScene>().Scenes = Layouts();
    }
}
