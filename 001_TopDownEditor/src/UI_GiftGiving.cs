/*
 * Shows a rotating wheel of items that the player can give to a sim or object, buy from a sim, or
 * ask a sim about. InitForUse must run before each showing. It fills listToDisplay from the sim's
 * selling list for "Buy" or from the filtered inventory otherwise, sizes the wheel, and finishes
 * at once if the list is empty. Update turns the wheel from mouse, keyboard and gamepad input.
 * Once the wheel is still, a confirm press acts on the centred item according to UI_REASON, drops
 * that item from the list or the inventory, then either closes or resizes the wheel. Draw reads
 * the same list and wheel index to render the sprites, faces, hints, query messages and money
 * counter.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using MonoProtoFramework;

namespace TopDownEditor
{
    public class UI_GiftGiving : UI_ScreenBase 
    {
        /// <summary>
        /// Target sim. When it is null, a confirmed item goes to interactObj instead, and Draw
        /// falls back to CentreSprite for the middle picture.
        /// </summary>
        private ScriptSimBase simInteract;
        private InteractableObject interactObj;
        /// <summary>
        /// Sprite index drawn in the middle when there is no sim; -1 draws nothing. ExpandedSprite
        /// chooses between GetExpandedSprite and the raw sprites array.
        /// </summary>
        private int CentreSprite = -1;
        private bool ExpandedSprite = true;
        /// <summary>
        /// When true, the first confirmed action closes the screen; when false it stays open until
        /// the list empties or the player cancels.
        /// </summary>
        private bool QuitOnOneGift = true;

        /// <summary>
        /// Wheel step for each frame a direction is held. The mouse wheel uses anglePerObject
        /// instead, so one notch jumps a whole slot.
        /// </summary>
        public static int WHEEL_ANGLE_CHANGE_PER_FRAME = 2;
        public static int MOUSE_WHEEL_ANGLE_CHANGE_PER_FRAME = 10;

        /// <summary>
        /// Side in pixels of the square middle sprite box; ResolutionChange resets it to a tenth of
        /// the window width.
        /// </summary>
        int BOX_WIDTH_SPACE = 100;
        
        /// <summary>
        /// The wheel's ItemIdx is the index into listToDisplay of the centred entry. SetMaxItem is
        /// called again after every change to the list's length.
        /// </summary>
        ItemWheel wheeeeeelll = new ItemWheel(9);
        List<PickupableObject> listToDisplay = new List<PickupableObject>();

        /// <summary>
        /// Line the sim says after a sale. StartSoldDialogue holds the game-time seconds when it
        /// was set, or -1 when idle, and Draw clears both once SOLD_DIALOGUE_TIME has passed.
        /// </summary>
        string soldDialogue = "";
        double StartSoldDialogue = -1f;
        static double SOLD_DIALOGUE_TIME = 6.0f;

        /// <summary>
        /// Mode string compared by exact value in Update and Draw ("Give Gift", "Buy", "Query",
        /// "Store item for money"). It is also shown in the confirm prompt. With a sim, any other
        /// value makes the sim react as if eating the item.
        /// </summary>
        string UI_REASON = "Give Gift";

        /// <summary>
        /// Static texture indices set again by every constructor run. Draw shows happyFace when the
        /// centred item's pickupType matches the sim's FavouredFoodType and sadFace otherwise.
        /// </summary>
        public static int happyFace;
        public static int neutralFace;
        public static int sadFace;

        static int EmotionSize = 32;

        /// <summary>
        /// Hint cache: CurrentHint is the text for the item named CurrentObjectToHint, so the text
        /// lookup only happens when the centred item's name changes. The three flags below are
        /// refreshed by Draw in Query mode and read by its messages and by GetTextToDisplay.
        /// </summary>
        string CurrentHint = "";
        string CurrentObjectToHint = "";
        bool CanShowHint = false;
        bool CanQuery = true;
        bool HasInfo = false;

        public UI_GiftGiving(PlayerEntity parent) : base(parent) 
        {
            happyFace = BaseGame.GetBackgroundTextureIndex("green");
            neutralFace = BaseGame.GetBackgroundTextureIndex("yellow");
            sadFace = BaseGame.GetBackgroundTextureIndex("red");
        }

        /// <summary>
        /// Resets the mode and target for a new showing and clears the cached hint. For "Buy" the
        /// list comes from inSimInteract, which must then be non-null; otherwise the player's
        /// inventory is filtered with the given filter.
        /// </summary>
        public void InitForUse(string reason, int centreSprite, bool expanded, FilterForGift filter, ScriptSimBase inSimInteract, InteractableObject inObj, bool quitOnOneGift)
        {
            UI_REASON = reason;
            CentreSprite = centreSprite;
            ExpandedSprite = expanded;
            simInteract = inSimInteract;
            interactObj = inObj;
            QuitOnOneGift = quitOnOneGift;
            CurrentHint = "";
            CurrentObjectToHint = "";

            if (reason == "Buy")
            {
                listToDisplay = inSimInteract.GetSellingList();
            }
            else
            {
                listToDisplay = _parent.Inventory.UpdateFilteredList(filter, false);
            }
            // The wheel must know the list length before Update indexes into it. An empty list
            // sets Finished, so the screen closes without waiting for input.
            wheeeeeelll.SetMaxItem(listToDisplay.Count); 
            if (listToDisplay.Count == 0)
            {
                Finished = true;
            }
        }        

        internal override void Update() 
        {
            CommonUpdate();
            bool WheelMoved = false;
            BaseGame.EnableBlur = true;
			
			//do mouse wheel
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                // One scroll notch turns the wheel by exactly one slot's angle, truncated to int,
                // forward for a positive difference and backward for a negative one.
                wheeeeeelll.Move((int)wheeeeeelll.anglePerObject);
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                wheeeeeelll.Move(-(int)wheeeeeelll.anglePerObject);
            }

            //if right arrow is pressed
            if (BaseGame.IsKeyDown(Keys.Right) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadRight) || BaseGame.IsKeyDown(Keys.D) || BaseGame.currentGamePadState.ThumbSticks.Left.X > 0) 
            {
                // Holding both directions moves +2 then -2 in the same frame, which nets to zero,
                // but WheelMoved stays true so the wheel does not settle.
                WheelMoved = true;
                wheeeeeelll.Move(WHEEL_ANGLE_CHANGE_PER_FRAME);
            }

            //if left arrow
            if (BaseGame.IsKeyDown(Keys.Left) || BaseGame.currentGamePadState.IsButtonDown(Buttons.DPadLeft) || BaseGame.IsKeyDown(Keys.A) || BaseGame.currentGamePadState.ThumbSticks.Left.X < 0)
            {
                WheelMoved = true;
                wheeeeeelll.Move(-WHEEL_ANGLE_CHANGE_PER_FRAME);
            } 
            
            // Settling only happens while no direction is held. A confirm press is acted on only
            // once Settling is false and buttonDownOnUI holds, so the chosen item is the one
            // resting in the centre.
            if (!WheelMoved)
            {
                wheeeeeelll.Settle();
                if (!wheeeeeelll.Settling && buttonDownOnUI)
                {
                    if (BaseGame.WasKeyPressed(Keys.E) || BaseGame.WasButtonPressed(Buttons.A) || BaseGame.mouseInput.mouseRightClickedOnScreen)
                    {
                        //give the item that is in the centre

                        if (listToDisplay.Count > wheeeeeelll.ItemIdx)
                        {
                            if (simInteract != null)
                            {
                                //give to sim
                                if (UI_REASON == "Give Gift")
                                {
                                    // For a gift, food items go through the eating reaction and
                                    // every other item goes through GiveItem.
                                    if (listToDisplay[wheeeeeelll.ItemIdx].IsFood())
                                    {
                                        simInteract.ReactToEating(listToDisplay[wheeeeeelll.ItemIdx]);
                                    }
                                    else
                                    {
                                        simInteract.GiveItem(listToDisplay[wheeeeeelll.ItemIdx]);
                                    }
                                }
                                else if (UI_REASON == "Buy")
                                {
                                    // A purchase needs BrassCount at least equal to Cost. An equal
                                    // amount is enough, and it leaves the player with 0 brass.
                                    if (_parent.BrassCount >= listToDisplay[wheeeeeelll.ItemIdx].Cost)
                                    {
                                        if (!listToDisplay[wheeeeeelll.ItemIdx].Name.Contains("pack"))
                                        {
                                            GameStatePlayGame.player.StoreObject(listToDisplay[wheeeeeelll.ItemIdx], false);
                                        }
                                        else
                                        {
                                            // For pack items the suffix " [pack of 4]" is
                                            // stripped, and four separate new items are made from
                                            // the remaining name and stored one at a time. For
                                            // example, "Rope [pack of 4]" becomes four "Rope"
                                            // items.
                                            string realItemName = listToDisplay[wheeeeeelll.ItemIdx].Name.Replace(" [pack of 4]", "");
                                            PickupableObject singItem = LootManager.GetNewPickupableBasedOnName(realItemName);
                                            GameStatePlayGame.player.StoreObject(singItem, false);
                                            singItem = LootManager.GetNewPickupableBasedOnName(realItemName);
                                            GameStatePlayGame.player.StoreObject(singItem, false);
                                            singItem = LootManager.GetNewPickupableBasedOnName(realItemName);
                                            GameStatePlayGame.player.StoreObject(singItem, false);
                                            singItem = LootManager.GetNewPickupableBasedOnName(realItemName);
                                            GameStatePlayGame.player.StoreObject(singItem, false);
                                        }
                                        // The sold line and its start time are recorded before the
                                        // cost is taken, and Draw shows the line for the next six
                                        // seconds.
                                        soldDialogue = simInteract.GetSoldDialogue(listToDisplay[wheeeeeelll.ItemIdx].Name);
                                        StartSoldDialogue = BaseGame.gametime.TotalGameTime.TotalSeconds;
                                        _parent.ChangeBrass(-listToDisplay[wheeeeeelll.ItemIdx].Cost);
                                    }
                                    else
                                    {
                                        // Returning here skips removal and closing, so the
                                        // unaffordable item stays on the wheel and the screen
                                        // stays open.
                                        BaseGame.AddBanner("You can't afford this currently", Color.Red);
                                        return;
                                    }
                                }
                                else if (UI_REASON == "Query")
                                {
                                    // A query only goes through when the sim reports the item as
                                    // queryable; otherwise nothing happens to the sim.
                                    if (simInteract.CanQuery(listToDisplay[wheeeeeelll.ItemIdx].Name))
                                    {
                                        simInteract.QueryItem(listToDisplay[wheeeeeelll.ItemIdx].Name);
                                    }
                                }
                                else
                                {
                                    // Any mode not handled above, such as "Store item for money",
                                    // makes the sim react as if eating the item.
                                    simInteract.ReactToEating(listToDisplay[wheeeeeelll.ItemIdx]);
                                }
                                
                                //let all the gifts be evaluated first, in case they change a script
                                if (simInteract is ScriptSim_Animal && (simInteract as ScriptSim_Animal).animalType == AnimalType.Dog)
                                {
                                    // The dog event records the UniqueID of the item just handled.
                                    // This runs after the item action above, whichever mode was
                                    // used.
                                    GameStatePlayGame.player.eventsController.Add(EventType.GIFT_DOG, listToDisplay[wheeeeeelll.ItemIdx].UniqueID);
                                }
                            }
                            else
                            {
                                //give to interactableObject
                                interactObj.GiveItem(listToDisplay[wheeeeeelll.ItemIdx]);
                            }
                            // A bought item leaves only listToDisplay, so it is no longer offered
                            // on this wheel. Query leaves both lists unchanged.
                            if (UI_REASON == "Buy")
                            {
                                listToDisplay.RemoveAt(wheeeeeelll.ItemIdx);
                            }
                            else if (UI_REASON != "Query")
                            {
                                // The inventory removal uses the wheel index, which relies on
                                // listToDisplay and the inventory's filteredList having the same
                                // order. The length comparison only writes a console message when
                                // they differ.
                                _parent.RemoveFromFilterAndInventory(wheeeeeelll.ItemIdx);
                                if (_parent.Inventory.filteredList.Count != listToDisplay.Count)
                                {
                                    Console.WriteLine("List sizes are now unexpectedly different");
                                }
                            } 
                        }
                        // This runs after any confirm press, even when the index was out of range.
                        // If the screen stays open, the wheel is resized to the list that just
                        // shrank: the local list for Buy, the inventory filter otherwise.
                        if (QuitOnOneGift || listToDisplay.Count == 0)
                        {
                            SoundManager.PlaySound("UITick");
                            Finished = true;
                        }
                        else 
                        {
                            if (UI_REASON == "Buy")
                            {
                                wheeeeeelll.SetMaxItem(listToDisplay.Count);
                            }
                            else
                            {
                                wheeeeeelll.SetMaxItem(_parent.Inventory.filteredList.Count);
                            }
                        }
                    }
                }
            }
            // Cancel works in any state, even while the wheel is still turning.
            if (BaseGame.WasKeyPressed(Keys.Escape, false) || BaseGame.WasKeyPressed(Keys.B, false) || BaseGame.WasButtonPressed(Buttons.B)) 
            {
                Finished = true;
            }
        }

        internal override void Draw(BaseGame game) 
        {
            // A full-window white fill is drawn first so every later element sits on a blank
            // background.
            game.DrawColoredRectangle(new Rectangle(0, 0, BaseGame.GameWindowWidth, BaseGame.GameWindowHeight), Color.White);
            if (simInteract != null)
            {
                // The sim's sprite box is centred horizontally on the wheel centre, with its top
                // edge at the centre's Y. With a 1280-pixel-wide window the box is 128 pixels and
                // starts at Centre.X - 64.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(simInteract.GetDefaultSprite()), 
                                new Rectangle((int)wheeeeeelll.Centre.X - BOX_WIDTH_SPACE/2, (int)wheeeeeelll.Centre.Y, BOX_WIDTH_SPACE, BOX_WIDTH_SPACE), Color.White);
                if (!string.IsNullOrWhiteSpace(soldDialogue))
                {
                    // Expiry check, for example: a line started at 100.0 s is cleared on the first
                    // frame after 106.0 s.
                    if (StartSoldDialogue + SOLD_DIALOGUE_TIME < BaseGame.gametime.TotalGameTime.TotalSeconds)
                    {
                        StartSoldDialogue = -1f;
                        soldDialogue = "";
                    }
                    game.DrawOutlinedString(soldDialogue, new Vector2(BaseGame.GameWindowWidth / 3, BaseGame.GameWindowHeight / 2 - 30), Color.Gold, Color.Black);
                }
                if (!wheeeeeelll.Settling)
                {
                    // The reaction face only shows in giving modes once the wheel is still. The
                    // bounds check guards the index when the list is empty or shorter than
                    // ItemIdx.
                    if (UI_REASON != "Buy" && UI_REASON != "Query")
                    {
                        if (listToDisplay.Count > 0 && listToDisplay.Count > wheeeeeelll.ItemIdx && 
                            listToDisplay[wheeeeeelll.ItemIdx].pickupType == simInteract.FavouredFoodType)
                        {
                            game.DrawBackgroundTexture(happyFace, new Rectangle((int)wheeeeeelll.Centre.X, (int)wheeeeeelll.Centre.Y - 50, EmotionSize, EmotionSize), Color.White);
                        }
                        else
                        {
                            game.DrawBackgroundTexture(sadFace, new Rectangle((int)wheeeeeelll.Centre.X, (int)wheeeeeelll.Centre.Y - 50, EmotionSize, EmotionSize), Color.White);
                        }
                    }
                }
                // Father shows a daily query counter: exactly 1 uses the singular, more than 1 the
                // plural, and 0 or less shows "No Queries Left". This assumes the Father sim is a
                // ScriptSim_NPC.
                if (UI_REASON == "Query" && simInteract.Name == "Father")
                {
                    ScriptSim_NPC father = simInteract as ScriptSim_NPC;
                    if (father.QueriesForDay == 1)
                    {
                        game.DrawOutlinedString("1 Query To Use", new Vector2(wheeeeeelll.Centre.X, (int)wheeeeeelll.Centre.Y - 50), Color.Black, Color.White);
                    }
                    else if (father.QueriesForDay > 0)
                    {
                        game.DrawOutlinedString(father.QueriesForDay + " Queries To Use", new Vector2(wheeeeeelll.Centre.X, (int)wheeeeeelll.Centre.Y - 50), Color.Black, Color.White);
                    }
                    else
                    {
                        game.DrawOutlinedString("No Queries Left", new Vector2(wheeeeeelll.Centre.X, (int)wheeeeeelll.Centre.Y - 50), Color.DarkRed, Color.White);
                    }
                }
            }
            else if (CentreSprite != -1)
            {
                // With no sim, CentreSprite is drawn in the same box, either expanded or straight
                // from the sprite array.
                if (ExpandedSprite)
                {
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(CentreSprite), 
                                    new Rectangle((int)wheeeeeelll.Centre.X - BOX_WIDTH_SPACE/2, (int)wheeeeeelll.Centre.Y, BOX_WIDTH_SPACE, BOX_WIDTH_SPACE), Color.White);
                }
                else
                {
                    game.DrawSprite(BaseGame.allSprites.sprites[CentreSprite], 
                                    new Rectangle((int)wheeeeeelll.Centre.X - BOX_WIDTH_SPACE/2, (int)wheeeeeelll.Centre.Y, BOX_WIDTH_SPACE, BOX_WIDTH_SPACE), Color.White);
                }
            }
            // The two flags tell the wheel whether the mode is buying or storing an item for
            // money.
            wheeeeeelll.Draw(game, listToDisplay, UI_REASON == "Buy", UI_REASON == "Store item for money");
            // The stack count is drawn only for a still wheel with a valid index, and only when
            // the count is not exactly 1.
            if (!wheeeeeelll.Settling && wheeeeeelll.ItemIdx >= 0 && listToDisplay.Count > wheeeeeelll.ItemIdx)
            {
                if (listToDisplay[wheeeeeelll.ItemIdx].Count != 1)
                {
                    game.DrawOutlinedString("x" + listToDisplay[wheeeeeelll.ItemIdx].Count, new Vector2(BaseGame.GameWindowWidth/2 + 40, BaseGame.GameWindowHeight - 95), Color.Black, Color.White);
                }

                if (UI_REASON == "Query" && simInteract != null)
                {
                    // These flags are re-evaluated every frame for the centred item. They drive
                    // the hint below, the red messages further down and the prompt text.
                    CanShowHint = simInteract.CanShowHint(listToDisplay[wheeeeeelll.ItemIdx].Name);
                    CanQuery = simInteract.CanQuery(listToDisplay[wheeeeeelll.ItemIdx].Name);
                    HasInfo = simInteract.HasQueryInfo(listToDisplay[wheeeeeelll.ItemIdx].Name);
                    if (CanShowHint)
                    {
                        // The hint text is looked up with the key sim name + "Hint" + item name,
                        // for example "Father" and "Lamp" give "FatherHintLamp". The lookup only
                        // runs again when the centred item's name changes.
                        if (CurrentObjectToHint != listToDisplay[wheeeeeelll.ItemIdx].Name)
                        {
                            CurrentObjectToHint = listToDisplay[wheeeeeelll.ItemIdx].Name;
                            CurrentHint = TextManager.GiveMeText(simInteract.Name + "Hint" + listToDisplay[wheeeeeelll.ItemIdx].Name);
                        }
                        game.DrawOutlinedString(CurrentHint, new Vector2(BaseGame.GameWindowWidth/2,80), Color.Gold, Color.Black, true);
                    }
                }
            }
            
            game.DrawString(GetMoveTextToDisplay(), new Vector2(10, BaseGame.GameWindowHeight - 30), Color.Black, false);
            
            game.DrawOutlinedString(GetTextToDisplay(), new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - 30), Color.Black, Color.White, true);

            if (UI_REASON == "Query")
            {
                // For sims other than Father, zero brass takes priority over the other query
                // messages. Father's messages instead tell "has info but no queries left" apart
                // from "no info at all" using HasInfo.
                if (_parent.BrassCount == 0 && simInteract.Name != "Father")
                {
                    game.DrawString("Trader requires money to query an item", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - 50), Color.Red, true);
                }
                else if (!CanQuery && !CanShowHint)
                {
                    if (simInteract.Name != "Father")
                    {
                        game.DrawString("Trader has no info for this item", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - 50), Color.Red, true);
                    }
                    else
                    {
                        if (HasInfo)
                        {
                            game.DrawString("No more queries possible today", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - 50), Color.Red, true);
                        }
                        else
                        {
                            game.DrawString("No info for this item", new Vector2(BaseGame.GameWindowWidth/2, BaseGame.GameWindowHeight - 50), Color.Red, true);
                        }
                    }
                }
            }

            // The money counter shows in the modes where brass changes hands; Father queries don't
            // use it.
            if (UI_REASON == "Buy" || UI_REASON == "Store item for money" || (UI_REASON == "Query" && simInteract.Name != "Father"))
            {
                UI_Inventory.DrawBrassCounter(game);
            }
        }

        /// <summary>
        /// Controller wording is used only when the controller was the last device used and the
        /// mouse override is off.
        /// </summary>
        private string GetMoveTextToDisplay()
        {
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
            {
                return "Left stick to change selection";
            }
            return "Mousewheel to change selection";
        }

        private string GetTextToDisplay()
        {
            // When the centred item can't be queried, only the cancel prompt is shown. CanQuery is
            // refreshed only in Query mode and starts as true.
            if (!CanQuery)
            {
                return "B - Cancel";
            }
            if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
            {
                return "A - " + UI_REASON + ", B - Cancel";
            }
            return "RMB - " + UI_REASON + ", B - Cancel";
        }

        /// <summary>
        /// The wheel relays out first, then the sprite box is resized. For example, a
        /// 1920-pixel-wide window gives a 192-pixel box.
        /// </summary>
        internal override void ResolutionChange() 
        {
            wheeeeeelll.ResolutionChange();
            BOX_WIDTH_SPACE = BaseGame.GameWindowWidth/10;
        }
    }
}
