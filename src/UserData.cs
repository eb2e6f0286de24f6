/*
 * Serializable record of one user's data in three parts: configuration, progress and stats. Config
 * groups graphics, audio, input, game settings and key bindings into nested classes. Both its
 * constructors create those sections, and its copy constructor duplicates every value into fresh
 * objects. UsingQuickStart and ShowTips read the game settings and the intro flag to answer two
 * yes-or-no questions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each field holding an object is created by its initializer, so a new UserData starts with a
/// default config, empty progress lists and zeroed stats.
/// </summary>
[System.Serializable]
public class UserData
{
    /// <summary>
    /// Settings sections; the field initializers and both constructors create all five section
    /// objects, so a fresh Config can be read without null checks.
    /// </summary>
    [System.Serializable]
    public class Config
    {
        [System.Serializable]
        public class Graphics
        {
            public bool Windowed;
            public int CurrentResolution = -1;

            public bool VSync = true;
            public bool HighQuality = true;
        }

        [System.Serializable]
        public class Audio
        {
            public float Volume = 1;
        }

        [System.Serializable]
        public class Input
        {
            public bool AutoReload;
            public bool AlwaysRun;
            public bool HoldToRun;

            public bool HoldToAim = true;
            public bool ControllerVibration = true;
            public float CameraSensitivity = 1;
            public int ControllerGlyphs;
        }

        /// <summary>
        /// KeyCode fields default to KeyCode.None, which is 0, so a new Config has no keys bound
        /// until values are assigned.
        /// </summary>
        [System.Serializable]
        public class Keybindings
        {
            public KeyCode Forward;
            public KeyCode Back;
            public KeyCode Right;
            public KeyCode Left;
            [Space]
            public KeyCode Run;
            public KeyCode Interact;
            public KeyCode Reload;
            public KeyCode Dodge;
            public KeyCode Map;
            public KeyCode ResetCamera;
            public KeyCode Inventory;
            public KeyCode Pause;
            public KeyCode QuickSlot1;
            public KeyCode QuickSlot2;
            public KeyCode QuickSlot3;
            public KeyCode QuickSlot4;
            [Space]
            public KeyCode Aim;
            public KeyCode Attack;
            public KeyCode ChangeTarget;
        }

        [System.Serializable]
        public class Game
        {
            public bool QuickStart;
            /// <summary>
            /// Read by UserData.ShowTips: 2 turns tips off, and any other value keeps them on.
            /// </summary>
            public int ShowTips;
            public bool ShowDodgeButton = true;
            public bool ShowTackleCooldown = true; 
            public LocalizationManager.Language Language;
            public bool DetectLanguage;
        }

        public Graphics GraphicsSettings = new Graphics();
        public Audio AudioSettings = new Audio();
        public Input InputSettings = new Input();
        public Game GameSettings = new Game();
        public Keybindings InputKeybindings = new Keybindings();

        /// <summary>
        /// Builds a deep copy field by field, so editing the copy leaves _origin unchanged; a
        /// setting added to any section must also be copied here, or the copy keeps that setting's
        /// default.
        /// </summary>
        public Config(Config _origin)
        {
            // InputKeybindings is not recreated here because the field initializer already gave
            // this instance its own Keybindings before the body runs, and the key values copied
            // below fill it.
            this.GraphicsSettings = new Graphics();
            this.AudioSettings = new Audio();
            this.InputSettings = new Input();
            this.GameSettings = new Game();

            // Every copied field is a bool, int, float or enum, so assigning it copies the value
            // and no section of the copy shares state with _origin.
            this.GraphicsSettings.CurrentResolution = _origin.GraphicsSettings.CurrentResolution;
            this.GraphicsSettings.Windowed = _origin.GraphicsSettings.Windowed;
            this.GraphicsSettings.VSync = _origin.GraphicsSettings.VSync;
            this.GraphicsSettings.HighQuality = _origin.GraphicsSettings.HighQuality;

            this.AudioSettings.Volume = _origin.AudioSettings.Volume;

            this.InputSettings.AlwaysRun = _origin.InputSettings.AlwaysRun;
            this.InputSettings.HoldToRun = _origin.InputSettings.HoldToRun;

            this.InputSettings.HoldToAim = _origin.InputSettings.HoldToAim;
            this.InputSettings.AutoReload = _origin.InputSettings.AutoReload;
            this.InputSettings.ControllerVibration = _origin.InputSettings.ControllerVibration;
            this.InputSettings.CameraSensitivity = _origin.InputSettings.CameraSensitivity;
            this.InputSettings.ControllerGlyphs = _origin.InputSettings.ControllerGlyphs;

            this.GameSettings.QuickStart = _origin.GameSettings.QuickStart;
            this.GameSettings.ShowTips = _origin.GameSettings.ShowTips;
            this.GameSettings.Language = _origin.GameSettings.Language;
            this.GameSettings.DetectLanguage = _origin.GameSettings.DetectLanguage;
            this.GameSettings.ShowDodgeButton = _origin.GameSettings.ShowDodgeButton;
            this.GameSettings.ShowTackleCooldown = _origin.GameSettings.ShowTackleCooldown;

            this.InputKeybindings.Forward = _origin.InputKeybindings.Forward;
            this.InputKeybindings.Back = _origin.InputKeybindings.Back;
            this.InputKeybindings.Right = _origin.InputKeybindings.Right;
            this.InputKeybindings.Left = _origin.InputKeybindings.Left;
            this.InputKeybindings.Run = _origin.InputKeybindings.Run;
            this.InputKeybindings.Interact = _origin.InputKeybindings.Interact;
            this.InputKeybindings.Reload = _origin.InputKeybindings.Reload;
            this.InputKeybindings.Dodge = _origin.InputKeybindings.Dodge;
            this.InputKeybindings.Map = _origin.InputKeybindings.Map;
            this.InputKeybindings.ResetCamera = _origin.InputKeybindings.ResetCamera;
            this.InputKeybindings.Inventory = _origin.InputKeybindings.Inventory;
            this.InputKeybindings.Pause = _origin.InputKeybindings.Pause;
            this.InputKeybindings.QuickSlot1 = _origin.InputKeybindings.QuickSlot1;
            this.InputKeybindings.QuickSlot2 = _origin.InputKeybindings.QuickSlot2;
            this.InputKeybindings.QuickSlot3 = _origin.InputKeybindings.QuickSlot3;
            this.InputKeybindings.QuickSlot4 = _origin.InputKeybindings.QuickSlot4;
            this.InputKeybindings.Aim = _origin.InputKeybindings.Aim;
            this.InputKeybindings.Attack = _origin.InputKeybindings.Attack;
            this.InputKeybindings.ChangeTarget = _origin.InputKeybindings.ChangeTarget;
        }

        /// <summary>
        /// Recreates all five sections, matching the field initializers.
        /// </summary>
        public Config()
        {
            GraphicsSettings = new Graphics();
            AudioSettings = new Audio();
            InputSettings = new Input();
            GameSettings = new Game();
            InputKeybindings = new Keybindings();
        }
    }

    /// <summary>
    /// Counters and best times, overall and per character, all starting at 0.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        public int Tries;

        public int RunsCompleted;

        public int RunsCompletedWithValentina;
        public int RunsCompletedWithTyler;
        public int RunsCompletedWithFumiko;
        public int RunsCompletedWithWilliam;
        public int RunsCompletedWithAdam;
        public int RunsCompletedWithMissingOne;

        public float BestTime;

        public float BestTimeWithValentina;
        public float BestTimeWithTyler;
        public float BestTimeWithFumiko;
        public float BestTimeWithWilliam;
        public float BestTimeWithAdam;
        public float BestTimeWithMissingOne;

        public float TotalRunsTime;

        public int EnemiesKilled;
        public int HeartsStomped;
    }

    /// <summary>
    /// Progress data: coins, unlocked and equipped perk values, three equipped perk strings, the
    /// tips already shown, and the last layout as ints.
    /// </summary>
    [System.Serializable]
    public class Game
    {
        public int Coins;
        public PerksManager.PerkVars UnlockedPerks = new PerksManager.PerkVars();
        public PerksManager.PerkVars EquippedPerksValues = new PerksManager.PerkVars();
        public string EquippedPerk1;
        public string EquippedPerk2;
        public string EquippedPerk3;
        public bool ValentinaIntro;
        public List<string> TipsShown = new List<string>();

        public List<int> LastLayout = new List<int>();
    }


    public Config GameConfig = new Config();
    public Game GameData = new Game();
    public Stats GameStats = new Stats();

    /// <summary>
    /// True only when the QuickStart setting is on and the ValentinaIntro flag is set; if either is
    /// false, the result is false.
    /// </summary>
    public bool UsingQuickStart()
    {
        return (GameConfig.GameSettings.QuickStart && GameData.ValentinaIntro);
    }

    /// <summary>
    /// ShowTips of 0 or 1 gives true and 2 gives false; any other value also gives true.
    /// </summary>
    public bool ShowTips()
    {
        return GameConfig.GameSettings.ShowTips != 2;
    }
}
