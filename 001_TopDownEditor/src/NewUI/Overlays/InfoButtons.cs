/*
 * Draws the top-right HUD shortcuts for inventory, status, map, tasks and skills in one of two
 * forms, chosen every frame by UIManagerBase.GamepadDisplayMode. One form is a row of five
 * clickable circle buttons for mouse and keyboard, the other a d-pad sprite with four icons for
 * gamepad. The constructor builds both forms under separate bases, and AddPCButton wires each
 * circle to the action it triggers. Update reads the player's unlock flags each frame to enable,
 * disable or hide entries, shifts pressed or hovered circles by a pixel, and blinks the icon the
 * player is prompted to use.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Overlays
{
    class InfoButtons : UIElementBase
    {
        /// <summary>
        /// Parent of the five PC circles, their hitboxes and dividers; shown only when gamepad
        /// display mode is off.
        /// </summary>
        UIElementBase pcBase;
        UIElementBase gamepadBase;

        /// <summary>
        /// Circle sprites returned by AddPCButton; Update moves them vertically and toggles their
        /// first child, the icon.
        /// </summary>
        UIElementBase pcMap;
        UIElementBase pcSkills;
        UIElementBase pcStats;
        UIElementBase pcInventory;
        UIElementBase pcTasks;

        /// <summary>
        /// Icon sprites on the d-pad; the gamepad form has no skills entry.
        /// </summary>
        UIElementBase padMap;
        UIElementBase padStats;
        UIElementBase padInventory;
        UIElementBase padTasks;

        /// <summary>
        /// Pressables on the separate hitbox elements, assigned inside AddPCButton according to the
        /// id it receives.
        /// </summary>
        UIFeature_Pressable pcMapPressable;
        UIFeature_Pressable pcSkillsPressable;
        UIFeature_Pressable pcStatsPressable;
        UIFeature_Pressable pcInventoryPressable;
        UIFeature_Pressable pcTasksPressable;

        public InfoButtons(UIElementBase parent) : base(parent, new Microsoft.Xna.Framework.Rectangle(16, -16, 0, 0), false)
        {
            // The container itself ignores mouseover; pointer interaction goes to the hitboxes
            // added in AddPCButton.
            IgnoreMouseover = true;
            base.Align(Aligns.TopRight);

            // Setup PC
            pcBase = new UIEmpty(this, new Microsoft.Xna.Framework.Point(0, 1)).Align(Aligns.TopRight);
            gamepadBase = new UIEmpty(this).Align(Aligns.TopRight);

            // The id fixes each button's horizontal slot (id times 28 pixels from the top-right
            // anchor), its icon and its click handler.
            pcInventory = AddPCButton(0);
            pcStats = AddPCButton(1);
            pcMap = AddPCButton(2);
            pcTasks = AddPCButton(3);
            pcSkills = AddPCButton(4);


            // The d-pad icons sit about 25 pixels from its center: stats on the left, map on the
            // right, inventory above and tasks below. A cover sprite is added after them.
            var dpadMenu = new UISprite(gamepadBase, "UI/Misc", "dpad_menu", new Microsoft.Xna.Framework.Point(41, -41)).Align(Aligns.Center) as UISprite;
            padStats = (new UISprite(dpadMenu, "UI/Icons", "npcstats", new Microsoft.Xna.Framework.Point(-25, 1)).Align(Aligns.Center));
            padMap = (new UISprite(dpadMenu, "UI/Icons", "map", new Microsoft.Xna.Framework.Point(25, 1)).Align(Aligns.Center));
            padInventory = (new UISprite(dpadMenu, "UI/Icons", "inventory", new Microsoft.Xna.Framework.Point(0, -25)).Align(Aligns.Center));
            padTasks = (new UISprite(dpadMenu, "UI/Icons", "calendar", new Microsoft.Xna.Framework.Point(0, 26)).Align(Aligns.Center));
            new UISprite(dpadMenu, "UI/Misc", "dpad_menu_cover", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
        }

        protected override void Update()
        {
            // The pressables follow the unlock flags every frame, so unlocking takes effect
            // without rebuilding the HUD.
            pcMapPressable.Enabled = GameStatePlayGame.player.mapUnlocked;
            pcSkillsPressable.Enabled = GameStatePlayGame.player.skillsUnlocked;
            pcStatsPressable.Enabled = GameStatePlayGame.player.statusUnlocked;
            pcInventoryPressable.Enabled = GameStatePlayGame.player.inventoryUnlocked;
            pcTasksPressable.Enabled = GameStatePlayGame.player.journalUnlocked;
            var padDisplayMode = UIManagerBase.GamepadDisplayMode;
            // Exactly one of the two forms is visible at a time.
            pcBase.Visible = !padDisplayMode;
            gamepadBase.Visible = padDisplayMode;

            if (padDisplayMode)
            {
                padMap.Visible = GameStatePlayGame.player.mapUnlocked;
                padInventory.Visible = GameStatePlayGame.player.inventoryUnlocked;
                padTasks.Visible = GameStatePlayGame.player.journalUnlocked;
                padStats.Visible = GameStatePlayGame.player.statusUnlocked;
            }
            else
            {
                // Locked buttons are marked disabled and lose their icon, leaving only the circle
                // and its cover.
                pcInventory.Disabled = GameStatePlayGame.player.inventoryUnlocked ? DisabledValues.None : DisabledValues.Disabled;
                pcInventory.children[0].Visible = GameStatePlayGame.player.inventoryUnlocked;
                pcStats.Disabled = GameStatePlayGame.player.statusUnlocked ? DisabledValues.None : DisabledValues.Disabled;
                pcStats.children[0].Visible = GameStatePlayGame.player.statusUnlocked;
                pcMap.Disabled = GameStatePlayGame.player.mapUnlocked ? DisabledValues.None : DisabledValues.Disabled;
                pcMap.children[0].Visible = GameStatePlayGame.player.mapUnlocked;
                pcTasks.Disabled = GameStatePlayGame.player.journalUnlocked ? DisabledValues.None : DisabledValues.Disabled;
                pcTasks.children[0].Visible = GameStatePlayGame.player.journalUnlocked;
                pcSkills.Disabled = GameStatePlayGame.player.skillsUnlocked ? DisabledValues.None : DisabledValues.Disabled;
                pcSkills.children[0].Visible = GameStatePlayGame.player.skillsUnlocked;

                // Offset rule: 1 while the bound key is held or the circle is being pressed, -1
                // while hovered, otherwise 0. Locked buttons keep whatever offset they last had.
                // For example, hovering the map circle with the map key up gives -1.
                if (GameStatePlayGame.player.inventoryUnlocked)
                    pcInventory.Offset.Y = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_INVENTORY) || pcInventoryPressable.State == UIFeature_Pressable.States.Active ? 1 : pcInventoryPressable.State == UIFeature_Pressable.States.Hover ? -1 : 0;
                if (GameStatePlayGame.player.statusUnlocked)
                    pcStats.Offset.Y = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_PLAYER_INFO) || pcStatsPressable.State == UIFeature_Pressable.States.Active ? 1 : pcStatsPressable.State == UIFeature_Pressable.States.Hover ? -1 : 0;
                if (GameStatePlayGame.player.mapUnlocked)
                    pcMap.Offset.Y = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_MAP) || pcMapPressable.State == UIFeature_Pressable.States.Active ? 1 : pcMapPressable.State == UIFeature_Pressable.States.Hover ? -1 : 0;
                if (GameStatePlayGame.player.journalUnlocked)
                    pcTasks.Offset.Y = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_CALENDAR) || pcTasksPressable.State == UIFeature_Pressable.States.Active ? 1 : pcTasksPressable.State == UIFeature_Pressable.States.Hover ? -1 : 0;
                if (GameStatePlayGame.player.skillsUnlocked)
                    pcSkills.Offset.Y = GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.GAME_SKILLS) || pcSkillsPressable.State == UIFeature_Pressable.States.Active ? 1 : pcSkillsPressable.State == UIFeature_Pressable.States.Hover ? -1 : 0;


                // On the frame of a click, the circle is put back to offset 0 and its position is
                // recalculated immediately, overriding the pressed offset set just above.
                if (pcInventoryPressable.ClickedThisFrame)
                {
                    pcInventory.Offset.Y = 0;
                    pcInventory.UpdatePosition(true);
                }
                if (pcStatsPressable.ClickedThisFrame)
                {
                    pcStats.Offset.Y = 0;
                    pcStats.UpdatePosition(true);
                }
                if (pcMapPressable.ClickedThisFrame)
                {
                    pcMap.Offset.Y = 0;
                    pcMap.UpdatePosition(true);
                }
                if (pcTasksPressable.ClickedThisFrame)
                {
                    pcTasks.Offset.Y = 0;
                    pcTasks.UpdatePosition(true);
                }
                if (pcSkillsPressable.ClickedThisFrame)
                {
                    pcSkills.Offset.Y = 0;
                    pcSkills.UpdatePosition(true);
                }
            }

            // Update special highlight
            pcInventory.LockCustomColor = null;
            // Blinks the prompted shortcut: for 5 of every 25 frames (remainders 20 to 24) its
            // icon is hidden in both forms, but only while no other root is open or queued. The
            // code above resets icon visibility every frame, so the icon reappears once that
            // window passes.
            if (Root.Frames % 25 >= 20 && !Manager.HasCurrentRootOrRootToAdd)
            {
                // Only journal, inventory and map can be highlighted; any other value leaves
                // everything as set above.
                switch (GameStatePlayGame.player.HighlightForDpad)
                {
                    case HighlightingDpad.Journal:
                        pcTasks.children[0].Visible = false;
                        padTasks.Visible = false;
                        break;
                    case HighlightingDpad.Inventory:
                        pcInventory.children[0].Visible = false;
                        padInventory.Visible = false;
                        break;
                    case HighlightingDpad.Map:
                        pcMap.children[0].Visible = false;
                        padMap.Visible = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds PC button id as an info circle at x = id * 28, plus a separate 29-by-32 hitbox at
        /// the same spot that carries the pressable. Because the hitbox is a sibling rather than a
        /// child, shifting the circle for the pressed look does not move the clickable area. Ids 0
        /// to 4 are inventory, stats, map, tasks and skills, and any other id gets no icon or
        /// handler.
        /// </summary>
        UIElementBase AddPCButton(int id)
        {
            var parent = new UISprite(pcBase, "UI/Misc", "info_circle", new Microsoft.Xna.Framework.Point(id * 28, 0)).Align(Aligns.TopRight);
            var hitbox = new UIEmpty(pcBase, new Microsoft.Xna.Framework.Rectangle(id * 28, 0, 29, 32)).Align(Aligns.TopRight);
            var pressable = hitbox.AddFeature(new UIFeature_Pressable(hitbox), true) as UIFeature_Pressable;

            switch (id)
            {
                case 0:
                    // The icon must be the first child created under the circle, because Update
                    // toggles it as children[0].
                    new UISprite(parent, "UI/Icons", "inventory", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
                    pcInventoryPressable = pressable;
                    pressable.Clicked += () => Screens.MainInventory.Open();
                    break;
                case 1:
                    new UISprite(parent, "UI/Icons", "npcstats", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
                    pcStatsPressable = pressable;
                    pressable.Clicked += Screens.CharacterStatus.Open;
                    break;
                case 2:
                    new UISprite(parent, "UI/Icons", "map", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
                    pcMapPressable = pressable;
                    pressable.Clicked += PlayerEntity.StaticReactToMap;
                    break;
                case 3:
                    new UISprite(parent, "UI/Icons", "calendar", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
                    pcTasksPressable = pressable;
                    pressable.Clicked += Screens.Tasks.Open;
                    break;
                case 4:
                    new UISprite(parent, "UI/Icons", "skills", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
                    pcSkillsPressable = pressable;
                    pressable.Clicked += PlayerEntity.StaticReactToSkills;
                    break;
                default:
                    break;
            }
            // Subscribed after the button's own handler, so the refresh runs after that handler
            // has acted.
            pressable.Clicked += Update; // Updates highlight functions
            new UISprite(parent, "UI/Misc", "info_circle_cover", Microsoft.Xna.Framework.Point.Zero).Align(Aligns.Center);
            // Dividers go 2 pixels short of each slot after the first, so five buttons get four
            // dividers between them.
            if (id > 0)
                new UISprite(pcBase, "UI/PCHotbar", "divider", new Microsoft.Xna.Framework.Point(id * 28 - 2, -32));
            return parent;
        }
    }
}
