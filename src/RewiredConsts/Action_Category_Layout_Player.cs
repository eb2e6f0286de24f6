/*
 * Named integer ids for Rewired actions, action categories, players and controller layouts,
 * grouped in static classes so code can use names instead of raw numbers. Each action carries an
 * attribute with its category name and display name. All are const, so their values are copied
 * into compiled callers, and a change needs those callers rebuilt.
 */
namespace RewiredConsts {
    /// <summary>
    /// Action ids are neither contiguous nor in declaration order (MOVE_VERTICAL is 1,
    /// ROTATE_CAMERA is 6, CAMERA_HORIZONTAL is 32), so they cannot index an array sized by the
    /// number of actions.
    /// </summary>
    public static class Action {
        /// <summary>
        /// The categoryName is a plain string; nothing here ties it to the integer in Category.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Move Horizontal")]
        public const int MOVE_HORIZONTAL = 0;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Move Vertical")]
        public const int MOVE_VERTICAL = 1;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Camera Horizontal")]
        public const int CAMERA_HORIZONTAL = 32;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Camera Vertical")]
        public const int CAMERA_VERTICAL = 33;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Rotate Camera")]
        public const int ROTATE_CAMERA = 6;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Reset Camera")]
        public const int RESET_CAMERA = 34;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Interact")]
        public const int INTERACT = 2;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Run")]
        public const int RUN = 3;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Aim")]
        public const int AIM = 8;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Attack")]
        public const int ATTACK = 9;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Dodge")]
        public const int DODGE = 35;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Tackle")]
        public const int TACKLE = 12;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Change Target")]
        public const int CHANGE_TARGET = 10;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Reload")]
        public const int RELOAD = 11;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Aptitude")]
        public const int APTITUDE = 20;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Inventory")]
        public const int INVENTORY = 13;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Map")]
        public const int MAP = 14;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Pause Menu")]
        public const int PAUSE_MENU = 15;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Quick Slot 1")]
        public const int QUICK_SLOT_1 = 36;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Quick Slot 2")]
        public const int QUICK_SLOT_2 = 37;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Quick Slot 3")]
        public const int QUICK_SLOT_3 = 38;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Default", friendlyName="Quick Slot 4")]
        public const int QUICK_SLOT_4 = 39;
        /// <summary>
        /// The constant is named CONFIRM while its display name is Confirm Cancel, so a search by
        /// one name does not find the other.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Menus", friendlyName="Confirm Cancel")]
        public const int CONFIRM = 22;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Menus", friendlyName="Switch Tab")]
        public const int SWITCH_TAB = 24;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Menus", friendlyName="Scroll")]
        public const int SCROLL = 31;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Menus", friendlyName="Move Item")]
        public const int MOVE_ITEM = 40;
        [Rewired.Dev.ActionIdFieldInfo(categoryName="Menus", friendlyName="Unequip Perk")]
        public const int UNEQUIP_PERK = 42;
    }
    /// <summary>
    /// DEFAULT 0 and MENUS 1 share names with the Default and Menus category strings used in the
    /// Action attributes.
    /// </summary>
    public static class Category {
        public const int DEFAULT = 0;
        public const int MENUS = 1;
    }
    /// <summary>
    /// PLAYER is 0 and SYSTEM is a separate id, so the two never collide.
    /// </summary>
    public static class Player {
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="System")]
        public const int SYSTEM = 9999999;
        [Rewired.Dev.PlayerIdFieldInfo(friendlyName="Rewired Player ID")]
        public const int PLAYER = 0;
    }
}
namespace RewiredConsts {
    /// <summary>
    /// Each controller type has its own nested class with DEFAULT set to 0, so a layout id is read
    /// together with its controller type.
    /// </summary>
    public static class Layout {
        public static class Joystick {
            public const int DEFAULT = 0;
        }
        public static class CustomController {
            public const int DEFAULT = 0;
        }
        public static class Keyboard {
            public const int DEFAULT = 0;
        }
        public static class Mouse {
            public const int DEFAULT = 0;
        }
    }
}
