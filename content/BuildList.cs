// Content: the build list of scenes, in build-index order, handed to the engine stand-in by start/.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class BuildList
{
    /// <summary>
    /// A scene's position in this list is its build index: Init is 0, MainMenu 1, CharacterSelect
    /// 2, Intro 3, Generator 4, Mansion 5, and Mansion B to E are 6 to 9. Those last four call
    /// MansionScene.Build with 1 to 4, while Mansion binds MansionScene.Build directly.
    /// </summary>
    public static List<SceneDefinition> Scenes = new List<SceneDefinition>
    {
        new SceneDefinition { Name = "Init", Build = InitScene.Build },
        new SceneDefinition { Name = "MainMenu", Build = MainMenuScene.Build },
        new SceneDefinition { Name = "CharacterSelect", Build = CharacterSelectScene.Build },
        new SceneDefinition { Name = "Intro", Build = IntroScene.Build },
        new SceneDefinition { Name = "Generator", Build = GeneratorScene.Build },
        new SceneDefinition { Name = "Mansion", Build = MansionScene.Build },
        new SceneDefinition { Name = "Mansion B", Build = () => MansionScene.Build(1) },
        new SceneDefinition { Name = "Mansion C", Build = () => MansionScene.Build(2) },
        new SceneDefinition { Name = "Mansion D", Build = () => MansionScene.Build(3) },
        new SceneDefinition { Name = "Mansion E", Build = () => MansionScene.Build(4) },
    };
}

public static class MainMenuScene
{
    /// <summary>
    /// The main menu scene holds just a camera and a MainMenuLauncher object.
    /// </summary>
    public static void Build()
    {
        var cam = Kit.Go("Main Camera");
        // The "MainCamera" tag is what lets Unity's Camera.main find this camera.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        Kit.Go("MainMenuLauncher").AddComponent<MainMenuLauncher>();
    }
}
