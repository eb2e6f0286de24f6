// Content: build index 0 "Init" - InitializationManager and the persistent managers, as the scene held them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the persistent manager root of the init scene and sets the script execution order its
/// managers rely on.
/// </summary>
public static class InitScene
{
    // The project's script execution order for the managers that others read in Awake.
    public static void ExecutionOrder()
    {
        // Lower values run earlier, so InitializationManager runs first, then save, localization
        // and input. The five at -600 share one slot, and GameMenu runs last at -500.
        EngineLoop.SetExecutionOrder(typeof(InitializationManager), -1000);
        EngineLoop.SetExecutionOrder(typeof(SaveGameManager), -900);
        EngineLoop.SetExecutionOrder(typeof(LocalizationManager), -800);
        EngineLoop.SetExecutionOrder(typeof(InputManager), -700);
        EngineLoop.SetExecutionOrder(typeof(LoadingScreen), -600);
        EngineLoop.SetExecutionOrder(typeof(PoolingSystem), -600);
        EngineLoop.SetExecutionOrder(typeof(GameTimer), -600);
        EngineLoop.SetExecutionOrder(typeof(PerksManager), -600);
        EngineLoop.SetExecutionOrder(typeof(UITips), -600);
        EngineLoop.SetExecutionOrder(typeof(LocalizedText), -550);
        EngineLoop.SetExecutionOrder(typeof(GameMenu), -500);
    }

    // The keyboard and mouse glyph table of the InputManager: one (blank, named) sprite per key and mouse element.
    static void KeyGlyphs(InputManager input)
    {
        // GlyphSpriteData is a non-public nested type, so entries are made by reflection and added
        // to the GlyphSprites list read from the manager.
        var type = typeof(InputManager).GetNestedType("GlyphSpriteData", BindingFlags.NonPublic);
        var list = (IList)Kit.Get(input, "GlyphSprites");
        void Add(InputManager.GlyphType glyphType, string field, object element)
        {
            var d = Activator.CreateInstance(type);
            Kit.Set(d, "glyphType", glyphType);
            Kit.Set(d, field, element);
            // The sprite name is the prefix plus the enum name: an element named X gives "Key_X"
            // or "Mouse_X".
            Kit.Set(d, "glyphSprite", Sprites.Blank((glyphType == InputManager.GlyphType.Keyboard ? "Key_" : "Mouse_") + element));
            list.Add(d);
        }
        foreach (KeyboardKeyCode k in Enum.GetValues(typeof(KeyboardKeyCode)))
            if (k != KeyboardKeyCode.None) Add(InputManager.GlyphType.Keyboard, "keyboardKey", k);
        foreach (MouseInputElement m in Enum.GetValues(typeof(MouseInputElement)))
            Add(InputManager.GlyphType.Mouse, "mouseButton", m);
    }

    public static void Build()
    {
        // The execution order is set before any manager component is added.
        ExecutionOrder();
        var root = Kit.Go("Managers");
        // The root survives scene loads, and so do all the managers under it.
        UnityEngine.Object.DontDestroyOnLoad(root);

        var init = root.AddComponent<InitializationManager>();
        init.Database = Assets.Database;
        init.ItemSpawnDatabase = Assets.ItemSpawnDatabase;
        init.DemoCharacterData = Assets.DemoCharacterData;
        init.WallFOWBlackMat = new Material(Shader.Find("Standard")) { name = "WallFOWBlack" };

        root.AddComponent<SaveGameManager>();
        var loc = root.AddComponent<LocalizationManager>();
        loc.LocalizationPackages = new[] { Assets.Localization(LocalizationManager.Language.English, "en"), Assets.Localization(LocalizationManager.Language.SpanishSpain, "es") };

        var es = Kit.Add<EventSystem>("EventSystem", root.transform);
        var input = Kit.Add<InputManager>("InputManager", root.transform);
        input.EventSystem = es;
        var glyphs = Kit.Ui("Glyphs", input.transform).AddComponent<Canvas>();
        Kit.Set(input, "GlyphsCanvas", glyphs);
        // Six ButtonGlyphs are made, each with one glyph image and an action text.
        var buttonGlyphs = new ButtonGlyph[6];
        for (int i = 0; i < 6; i++)
        {
            var bg = Kit.Ui("ButtonGlyph" + i, glyphs.transform).AddComponent<ButtonGlyph>();
            bg.Glyphs = new[] { Kit.Ui("Glyph", bg.transform).AddComponent<Image>() };
            bg.ActionText = Kit.Text("ActionText", bg.transform);
            buttonGlyphs[i] = bg;
        }
        Kit.Set(input, "ButtonGlyphs", buttonGlyphs);
        Kit.Set(input, "UnknownGlyph", new[] { Sprites.Blank("UnknownGlyph") });
        // The glyph table is filled before Kit.Blanks runs on the input manager.
        KeyGlyphs(input);
        Kit.Blanks(input);

        // The pool registers the blood prefab with eight instances.
        Kit.Add<PoolingSystem>("PoolingSystem", root.transform).EntitiesToRegister = new[] { new PoolingSystem.PoolEntityInitializer { Prefab = EnemyAssets.Blood, PoolSize = 8 } };
        var loading = Kit.Add<LoadingScreen>("LoadingScreen", root.transform);
        loading.LoadingScreenCanvas = Kit.Ui("LoadingCanvas", loading.transform).AddComponent<Canvas>();
        // The loading canvas starts disabled.
        loading.LoadingScreenCanvas.enabled = false;
        loading.LoadingScreenComponents = new Behaviour[0];
        Kit.Blanks(loading);
        Kit.Add<PerksManager>("PerksManager", root.transform);

        var tips = Kit.Add<UITips>("UITips", root.transform);
        tips.Manager = Assets.Tips;
        tips.AlphaGroup = Kit.Ui("AlphaGroup", tips.transform).AddComponent<CanvasGroup>();
        tips.AlphaGroup.alpha = 0;
        TipsUI.Build(tips);
        // The tips UI is built before its blanks, which go under AlphaGroup.
        Kit.Blanks(tips, tips.AlphaGroup.transform);

        MenuBuilder.Build(root.transform);
        // Normalizes the whole manager tree once everything is under root.
        Kit.NormalizeAll(root);
    }
}
