/*
 * Opens the main inventory as its own UI root. It restores the last inventory tab from save data
 * and moves the player's hotbar into this root while it is open. On close it saves the current tab
 * and moves the hotbar back to the root it came from.
 */
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens
{
    static class MainInventory
    {
        public const string Tag = "MainInventory";
        /// <summary>
        /// The hotbar's original root, remembered between Open and Close so the hotbar can be
        /// re-parented back.
        /// </summary>
        static UIRoot hotbarRoot;

        public static void Open()
        {
            UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
            root.Tag = Tag;

            UIInventory inventory = new UIInventory(root, UIInventory.Configurations.Generic);
            inventory.AddMainInventoryTabs(UIInventory.AddTabsModes.All);
            inventory.SetTabs(GameStatePlayGame.saveData.UIData.InventoryTab);
            root.OnClose += () => Close(inventory);
            inventory.PCHotbar = GameStatePlayGame.player.hotbar;
            // The old root must be captured before SetParent moves the hotbar into this screen.
            hotbarRoot = GameStatePlayGame.player.hotbar.Root;
            GameStatePlayGame.player.hotbar.SetParent(root, false);

            UI_ControlHint close = new UI_ControlHint(root, UIRoot.Corners.TopRight, "UI_Close", UIManagerBase.Actions.Cancel);
            close.Activated += UIManagerBase.Instance.RequestCloseRoot;
        }

        static void Close(UIInventory inventory)
        {
            GameStatePlayGame.saveData.UIData.InventoryTab = inventory.TabSaveData;
            GameStatePlayGame.player.hotbar.SetParent(hotbarRoot, false);
            hotbarRoot = null;
        }
    }
}
