/*
 * Shows an NPC's list of items still needed toward the next skill in a skill tree, and lets the
 * player gift matching items from their inventory one at a time. Prep must run first: it loads the
 * saved progress and the next skill to complete, and binds navigation input under binding ID 6
 * that Cleanup removes. Draw lays out the items, updates the highlight from mouse movement and
 * records whether the mouse is over the Gift or Close controls. Update reads those flags from the
 * last Draw. linkedSkill's ItemIDs, ItemRatings and ItemQuantities lists are read at the same
 * index, and currentHighlight indexes all three.
 */
using System;
using System.Linq;
using MonoProtoFramework;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    class UI_SkillTalk : UI_ScreenBase
    {      
        private bool mouseOverAccept = false;
        private bool mouseOverExit = false;
        /// <summary>
        /// The next skill line to complete, from FindNextSkillToComplete; Prep leaves it null when
        /// none is left.
        /// </summary>
        private SkillLine linkedSkill;
        private SkillProgress existingProgress;

        /// <summary>
        /// Index of the selected required item, kept within 0 to ItemIDs.Count - 1 by PressLeft and
        /// PressRight.
        /// </summary>
        private int currentHighlight;

        private int skillTreeID;
        public UI_SkillTalk(PlayerEntity parent) : base(parent)
        {
            
        }

        /// <summary>
        /// Returns false without binding any input when there is no skill left to work toward, so
        /// the caller can skip this screen.
        /// </summary>
        internal bool Prep(int skillTreeID)
        {
            this.skillTreeID = skillTreeID;
            existingProgress = GameStatePlayGame.saveData.PlayerData.FindMatchForSkillProgress(skillTreeID);
            
            linkedSkill = GameStatePlayGame.saveData.PlayerData.FindNextSkillToComplete(skillTreeID);
            currentHighlight = 0;

            if(linkedSkill == null)
            {
                return false; //we have all the skills already!
            }

            SetupKeys();
            return true;
        }

       

        public override void Cleanup()
        {
            base.Cleanup();
            ClearKeys();
        }

        /// <summary>
        /// Every binding uses ID 6 so ClearKeys can remove them all at once; the 0.2 argument is
        /// passed to each binding unchanged.
        /// </summary>
        void SetupKeys()
        {
            GameStatePlayGame.keybindings.SetInputManagerAction(6, MappingLookup.UI_LEFT, KeyBindingType.JUST_DOWN, this.PressLeft, 0.2);
            GameStatePlayGame.keybindings.SetInputManagerAction(6, MappingLookup.UI_RIGHT, KeyBindingType.JUST_DOWN, this.PressRight, 0.2);

            //Duplicate these keybindings into the inputmanager for the dpad, this is called outside of the game
            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, Microsoft.Xna.Framework.Input.Buttons.DPadLeft, KeyBindingType.JUST_DOWN, 0.2), this.PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, Microsoft.Xna.Framework.Input.Buttons.DPadRight, KeyBindingType.JUST_DOWN, 0.2), this.PressRight);

            // The left stick pushed right or left moves the highlight the same way as the keyboard
            // and d-pad bindings above.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, StickDirection.RIGHT, KeyBindingType.JUST_DOWN, 0.2), this.PressRight);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, StickDirection.LEFT, KeyBindingType.JUST_DOWN, 0.2), this.PressLeft);

            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, StickDirection.RIGHT_DOWN, KeyBindingType.JUST_DOWN, 0.2), this.PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(6, StickDirection.LEFT_UP, KeyBindingType.JUST_DOWN, 0.2), this.PressRight);
        }

        internal override void DebugAdd()
        {
            // Adds one of the highlighted required items at its required rating, so the item can
            // then be gifted.
            if(currentHighlight != -1 && linkedSkill.ItemIDs.Count > currentHighlight)
            {
                //I want one!
                GameStatePlayGame.player.Inventory.Add(LootManager.GetNewPickupableBasedOnID(linkedSkill.ItemIDs[currentHighlight], linkedSkill.ItemRatings[currentHighlight]), false);
             }
        }

        void ClearKeys()
        {
            BaseGame.inputManager.RemoveAllKeyActionsForID(6);
        }

        private void PressRight()
        {
            if (currentHighlight < linkedSkill.ItemIDs.Count - 1)
                currentHighlight++;
        }

        private void PressLeft()
        {
            if (currentHighlight > 0)
                currentHighlight--;
        }

        internal override void ResolutionChange()
        {
            
        }

        internal override void Update()
        {
            // Finishes on the exit key, on a click while the last Draw saw the mouse over Close,
            // or when there is no skill to show.
            if(IsExitKeyPressed() || ((mouseOverExit && GameStatePlayGame.IsPrimaryMouseButtonClicked()) || linkedSkill == null))
            {
               
                Finished = true;
            }

            if(CanGiftTowardsSkill())
            {
                // The A button, the accept mapping, or a click on the Gift control drawn in the
                // last frame all trigger a gift.
                if (BaseGame.IsButtonJustDown(Microsoft.Xna.Framework.Input.Buttons.A) || GameStatePlayGame.keybindings.IsMappingJustDown(MappingLookup.UI_ACCEPT) || (GameStatePlayGame.IsPrimaryMouseButtonClicked() && mouseOverAccept))
                {
                    //hey giveme that!
                    ScriptSim_NPC target = GameStatePlayGame.player.TargetedSim as ScriptSim_NPC;
                    if (target != null)
                    {
                        // The NPC gets a new pickupable item built from the required ID and
                        // rating; the player's own copy is removed separately below.
                        target.ReactToGift(LootManager.GetNewPickupableBasedOnID(linkedSkill.ItemIDs[currentHighlight], linkedSkill.ItemRatings[currentHighlight]), true);

                        int lookingrating = linkedSkill.ItemRatings[currentHighlight];
                        
                        //remove that item from the player
                        while (!GameStatePlayGame.player.Inventory.RemoveOneItemOfID(linkedSkill.ItemIDs[currentHighlight], lookingrating))
                        {
                            lookingrating += 1;
                            if (lookingrating > 5)
                            {
                                BaseGame.AddBanner("Expected to find item to remove for skill gifting");
                                break;
                            }
                        }

                        

                        // When the highlighted item can no longer be gifted, the highlight moves
                        // to the first item that can be. If none can, the loop leaves the
                        // highlight on the last item.
                        if(!CanGiftTowardsSkill())
                        {
                            for(int i = 0; i < linkedSkill.ItemIDs.Count; i++)
                            {
                                currentHighlight = i;
                                if (CanGiftTowardsSkill())
                                    break;
                            }

                            if(!CanGiftTowardsSkill())//nothing towards it it, exit
                            {
                                return;
                            }
                        }
                        
                    }
                    else
                    {
                        BaseGame.AddBanner("Expected npc target");
                    }
                }
            }
        }

        /// <summary>
        /// True only when the highlight is in range, saved progress does not yet hold the required
        /// quantity of that item, and the inventory has the item at the required rating by
        /// ContainsItemOfIDWithRatingAbove.
        /// </summary>
        bool CanGiftTowardsSkill()
        {
            return currentHighlight != -1 && linkedSkill.ItemIDs.Count > currentHighlight && !existingProgress.ContainsNecessaryItem(linkedSkill.ItemIDs[currentHighlight], linkedSkill.ItemQuantities[currentHighlight])
                        && GameStatePlayGame.player.Inventory.ContainsItemOfIDWithRatingAbove(linkedSkill.ItemIDs[currentHighlight], linkedSkill.ItemRatings[currentHighlight]);
        }

        internal override void Draw(BaseGame game)
        {
            new UI_TileBox(new Rectangle(10, 30, BaseGame.GameWindowWidth - 20, 96), GameStatePlayGame.CompleteDarkTileBoxSource).Draw(game);

            if (skillTreeID == 6)
                game.DrawStyledString("I need the following if you want my next tasty recipe!", new Vector2(BaseGame.GameWindowWidth / 2, 70), TextStyleEnum.Talking, MonoProtoFramework.GUI.TextAlignment.Center, GlobalFonts.HeadingsFont);
            else
                game.DrawStyledString("I need the following if you want a new skill!", new Vector2(BaseGame.GameWindowWidth / 2, 70), TextStyleEnum.Talking, MonoProtoFramework.GUI.TextAlignment.Center, GlobalFonts.HeadingsFont);


            //loot display
            int lootheight = 300;
            // Item centers are 200 pixels apart and centered on the window. For a width of 1280: 3
            // items start at 640 - 200 = 440, giving 440, 640 and 840. 2 items start at 640 - 200
            // + 100 = 540, giving 540 and 740.
            int lootstart = BaseGame.GameWindowWidth / 2 - (linkedSkill.ItemIDs.Count / 2) * 200;
            if (linkedSkill.ItemIDs.Count % 2 == 0)
                lootstart += 100;
            
            //items needed display
            for (int i = 0; i < linkedSkill.ItemIDs.Count; i++)
            {
                // Only the highlighted item bobs, by up to 2 pixels.
                int currentHeight = i == currentHighlight ? (int)((float)Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 2f) : 0;

                //topbox
                UI_TileBox topboxpart = new UI_TileBox(new Rectangle(lootstart - 35, lootheight-30 + currentHeight, 70, 96), GameStatePlayGame.SimpleTileBoxSource);
                topboxpart.Draw(game);

                // Hovering sets the highlight only when the mouse has moved, so a cursor left
                // resting on a box does not undo keyboard or stick selection.
                if (topboxpart.Location.Intersects(BaseGame.mouseInput.MousePosition) && BaseGame.mouseInput.HasMouseLocationChanged())
                    currentHighlight = i;

                //icon
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[linkedSkill.ItemIDs[i]].spriteIdx, new Point(lootstart, lootheight+5 + currentHeight));

                // The name's text style comes from GetColorForSkillItemNeeded: green when done,
                // yellow when giftable now, white otherwise.
                UI_Helpers.DrawCenteredMiniBox(game, LootManager.FullItemLookup[linkedSkill.ItemIDs[i]].Name, new Point(lootstart, lootheight+30 + currentHeight), i == currentHighlight, GetColorForSkillItemNeeded(i));

                //story progress
                game.DrawStyledString(existingProgress.GetProgressTowards(linkedSkill.ItemIDs[i]) + " / "  + linkedSkill.ItemQuantities[i] , new Vector2(lootstart, lootheight + 90), TextStyleEnum.Talking, MonoProtoFramework.GUI.TextAlignment.Center);

                //stars
                int starstart = lootstart;
                // One star sprite per rating point, 20 pixels apart, starting at the item's
                // center.
                for(int j = 0; j < linkedSkill.ItemRatings[i]; j++)
                {
                    UI_Helpers.DrawCenteredSprite(game, 7101, new Point(starstart + j*20, lootheight - 30), Color.White);
                }

                //finalise
                lootstart += 200;
            }

            //draw the split section
            lootstart = BaseGame.GameWindowWidth / 2;
            lootheight += 100;
            UI_Helpers.DrawSprite(game, 6329, new Point(lootstart-36, lootheight));
            lootheight += 40;

            // The reward's item icon is drawn only when the skill line does not give a skill.
            if (!linkedSkill.GivesSkill)
            {
                new UI_TileBox(new Rectangle(lootstart - 35, lootheight, 70, 96), GameStatePlayGame.SimpleTileBoxSource).Draw(game);
                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[linkedSkill.RewardUID].spriteIdx, new Point(lootstart, lootheight + 35));
            }


            lootheight += 60;
            UI_Helpers.DrawHeadingCentered(game, " ??? ", new Point(lootstart, lootheight), false);
            
            // mouseOverAccept is updated only while gifting is possible; otherwise it keeps its
            // last value, and Update checks CanGiftTowardsSkill before reading it anyway.
            if(CanGiftTowardsSkill())
                mouseOverAccept = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : GameStatePlayGame.keybindings.BindingLookup[MappingLookup.UI_ACCEPT].mappedkey.ToString(), "Gift", new Point((BaseGame.GameWindowWidth / 2) - 75, (BaseGame.GameWindowHeight - 60)));

            mouseOverExit = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "B" : "Esc", "Close", new Point((BaseGame.GameWindowWidth - 190), (BaseGame.GameWindowHeight - 60)));
        }

        /// <summary>
        /// Checks saved progress before the inventory, so an item already handed over in full shows
        /// green even when more copies are held.
        /// </summary>
        TextStyleEnum GetColorForSkillItemNeeded(int nameIdx)
        {
            if (existingProgress.ContainsNecessaryItem(linkedSkill.ItemIDs[nameIdx], linkedSkill.ItemQuantities[nameIdx]))
                return TextStyleEnum.GreenText;
            if(GameStatePlayGame.player.Inventory.ContainsItemOfIDWithRatingAbove(LootManager.FullItemLookup[linkedSkill.ItemIDs[nameIdx]].UniqueID, linkedSkill.ItemRatings[nameIdx]))
                return TextStyleEnum.YellowText;

            return TextStyleEnum.WhiteText;
        }

       

    }
}
