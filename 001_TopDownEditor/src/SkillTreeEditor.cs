/*
 * Runs an editor screen for skill trees, where each tree holds skill lines. A line has cost items,
 * each with a quantity and a rating, plus one reward that is either an item or a skill.
 * DrawOverlay draws the current tree and records what the mouse is over; Update acts on that
 * record in the next frame, so both share selectedLine, selectedItemToChange, onReward and
 * mouseOverSkill. Clicks open a picker sub-editor that takes over update and drawing until it
 * finishes, and its callbacks write the choice back. Ctrl+S saves every tree through
 * SkillTreeManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class SkillTreeEditor : EditorMode
    {
        /// <summary>
        /// Key into SkillTreesLookup for the tree being edited; currentTree reads it again on each
        /// access.
        /// </summary>
        int currentSkill = 3;
        /// <summary>
        /// Index of the first skill line drawn. Scrolling keeps it between 0 and the index of the
        /// last line.
        /// </summary>
        int skillOffset = 0;

        /// <summary>
        /// Index into the hovered line's ItemIDs, or -1 when no cost item is under the mouse;
        /// DrawOverlay resets and sets it each frame.
        /// </summary>
        int selectedItemToChange = -1;

        /// <summary>
        /// While non-null, this sub-editor receives all updates and drawing instead of this screen.
        /// </summary>
        EditorMode helperEditor = null;
        SkillLine selectedLine = null;
        /// <summary>
        /// True when the mouse is over selectedLine's reward box rather than one of its cost items.
        /// </summary>
        bool onReward = false;
        double heldDelay = -1.0;

        /// <summary>
        /// Tab labels; clicking the label at index i selects tree key i.
        /// </summary>
        private List<string> skillheadings = new List<string> { "Garden", "Fishing", "Melee", "Cooking", "Ranged", "Explore" };
        private SkillTree currentTree { get => SkillTreeManager.SkillTreesLookup[currentSkill]; }
        private double HELD_TIME_TILL_MOVE = .2;

        public SkillTreeEditor()
        {
            ShowObjectHighlight = false;
            ShowGameObjectDetails = false;
        }

        public override void Update()
        {
            // A sub-editor blocks all other input. Once it reports Finished it is cleaned up and
            // dropped, and this screen resumes on the next frame.
            if (helperEditor != null)
            {
                helperEditor.Update();
                if (helperEditor.Finished)
                {
                    helperEditor.Cleanup();
                    helperEditor = null;
                }
                return;
            }

            if (BaseGame.WasKeyPressed_Old(Keys.Escape))
            {
                Finished = true;
            }

            if(BaseGame.WasKeyPressed_Old(Keys.F2))
            {
                helperEditor = new CharacterPicker(currentTree.CharacterID, PickedCharacter);
            }

            // Left click opens an item picker or a skill editor, chosen by whether the line gives
            // a skill. Middle click flips that choice without touching RewardUID.
            if (selectedLine != null && onReward)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    if (selectedLine.GivesSkill == false)
                    {
                        helperEditor = new ItemPicker(selectedLine.RewardUID, PickedItem, PickupType.MAX);
                    }
                    else
                    {
                        helperEditor = new SkillEditor(selectedLine.RewardUID, PickedItem);
                    }
                }
                if (BaseGame.mouseInput.mouseMiddleClicked)
                {
                    selectedLine.GivesSkill = !selectedLine.GivesSkill;
                }
            }

            if (mouseOverSkill != -1 && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                currentSkill = mouseOverSkill;
            }

            if (selectedLine != null && BaseGame.WasKeyPressed_Old(Keys.D))
            {
                selectedLine.Public = !selectedLine.Public;
            }

            if (selectedLine != null && selectedItemToChange != -1)
            {
                if (BaseGame.mouseInput.mouseLeftClickedOnScreen)
                {
                    helperEditor = new ItemPicker(selectedLine.ItemIDs[selectedItemToChange], PickedItem, PickupType.MAX);
                }

                // The three item lists are parallel and indexed alike, so a removal must hit all
                // three. The Count check keeps at least one item per line.
                if (BaseGame.mouseInput.mouseRightClickedOnScreen && selectedLine.ItemIDs.Count > 1)
                {
                    selectedLine.ItemIDs.RemoveAt(selectedItemToChange);
                    selectedLine.ItemQuantities.RemoveAt(selectedItemToChange);
                    selectedLine.ItemRatings.RemoveAt(selectedItemToChange);
                }

                // Middle click appends a cost item with id 0, quantity 1 and rating 1 to all three
                // lists, up to 9 items per line.
                if (BaseGame.mouseInput.mouseMiddleClicked)
                {
                    //add one
                    if (selectedLine.ItemIDs.Count < 9)
                    {
                        selectedLine.ItemIDs.Add(0);
                        selectedLine.ItemQuantities.Add(1);
                        selectedLine.ItemRatings.Add(1);
                    }
                    else { BaseGame.AddBanner("Max of 9 different items per skill"); }
                }

                // Up or Shift+scroll up raises the quantity, and the else-if chain applies only
                // one change per frame. Quantity is floored at 1 and rating is clamped to 1..5;
                // for example, Right at rating 5 leaves it at 5.
                if (BaseGame.WasKeyPressed_Old(Keys.Up) || (BaseGame.mouseInput.GetScrollWheelDifference() > 0 && BaseGame.IsShiftDown()))
                {
                    selectedLine.ItemQuantities[selectedItemToChange]++;
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.Down) || (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && BaseGame.IsShiftDown()))
                {
                    selectedLine.ItemQuantities[selectedItemToChange]--;
                    if (selectedLine.ItemQuantities[selectedItemToChange] < 1)
                    {
                        selectedLine.ItemQuantities[selectedItemToChange] = 1;
                    }
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.Left))
                {
                    selectedLine.ItemRatings[selectedItemToChange]--;
                    if (selectedLine.ItemRatings[selectedItemToChange] < 1)
                    {
                        selectedLine.ItemRatings[selectedItemToChange] = 1;
                    }
                }
                else if (BaseGame.WasKeyPressed_Old(Keys.Right))
                {
                    selectedLine.ItemRatings[selectedItemToChange]++;
                    if (selectedLine.ItemRatings[selectedItemToChange] > 5)
                    {
                        selectedLine.ItemRatings[selectedItemToChange] = 5;
                    }
                }
            }

            // The new line copies GivesSkill from the line that was last before it, so a run of
            // skill rewards continues.
            if (BaseGame.WasKeyPressed_Old(Keys.OemPlus))
            {
                currentTree.AddSkillLine(0, 0);
                if(currentTree.skillLines.Count > 1)
                {
                    currentTree.skillLines[currentTree.skillLines.Count - 1].GivesSkill = currentTree.skillLines[currentTree.skillLines.Count - 2].GivesSkill;
                }
            }

            // Moves to the next existing key from 0 to 7. At 7 the search restarts from 0. If no
            // higher key exists and currentSkill is below 7, it stays where it is; for example, 5
            // stays 5 when keys 6 and 7 are absent.
            if (BaseGame.WasKeyPressed_Old(Keys.OemCloseBrackets))
            {
                if(currentSkill == 7) { currentSkill = -1; }

                for(int i = currentSkill+1; i < 8; i++)
                {
                    if(SkillTreeManager.SkillTreesLookup.ContainsKey(i))
                    {
                        currentSkill = i;
                        break;
                    }
                }
            }

            // Mirrors the step above, moving down through the keys; at 0 the search restarts from
            // 7.
            if(BaseGame.WasKeyPressed_Old(Keys.OemOpenBrackets))
            {
                if(currentSkill == 0) { currentSkill = 8; }

                for(int i = currentSkill - 1; i >= 0; i--)
                {
                    if(SkillTreeManager.SkillTreesLookup.ContainsKey(i))
                    {
                        currentSkill = i;
                        break;
                    }
                }
            }

            if(BaseGame.WasKeyPressed_Old(Keys.S) && BaseGame.IsCtrlDown())
            {
                SkillTreeManager.SaveSkillTrees();
                BaseGame.AddBanner("Saved skill trees");
            }

            // Plain scrolling pages through the lines, while Shift+scroll is left to the quantity
            // change above. Scrolling down reveals later lines.
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0 && !BaseGame.IsShiftDown() && skillOffset < currentTree.skillLines.Count - 1)
            {
                ++skillOffset;
            }
            if(BaseGame.mouseInput.GetScrollWheelDifference() > 0 && !BaseGame.IsShiftDown() && skillOffset > 0)
            {
                --skillOffset;
            }
        }

        /// <summary>
        /// Serves both the item picker and the skill picker. For a reward, any other line already
        /// holding newItem takes the old reward, so the two swap and no two lines share one. For
        /// example, if line A has 5 and line B has 9, picking 9 for A gives A 9 and B 5. For a cost
        /// item, the id at selectedItemToChange is replaced in place. This works because
        /// DrawOverlay skips its hover reset while the picker is open, so the selection still names
        /// the clicked entry.
        /// </summary>
        private void PickedItem(int newItem)
        {
            if (selectedLine != null)
            {
                if(onReward)
                { 
                    var prev = selectedLine.RewardUID;
                    //find any other uses of this id and change it first
                    for (int i = 0; i < currentTree.skillLines.Count; i++)
                    {
                        if(currentTree.skillLines[i].RewardUID == newItem)
                        {
                            currentTree.skillLines[i].RewardUID = prev;
                            break;
                        }
                    }

                    selectedLine.RewardUID = newItem;
                }
                else
                {
                    selectedLine.ItemIDs.RemoveAt(selectedItemToChange);
                    selectedLine.ItemIDs.Insert(selectedItemToChange, newItem);
                }
                selectedLine = null;
            }
        }

        private void PickedCharacter(int newChar)
        {
            currentTree.SetCharacterID(newChar);
        }

        int mouseOverSkill = -1;

        internal override void DrawOverlay(BaseGame game)
        {
            // With a sub-editor open, the screen is dimmed and only the sub-editor draws. The
            // hover state below is left untouched.
            if (helperEditor != null) {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * .85f);
                helperEditor.DrawOverlay(game);
                return;
            } 
            // currentTree indexes the lookup directly, so nothing is drawn for a key that has no
            // tree.
            if (!SkillTreeManager.SkillTreesLookup.ContainsKey(currentSkill)) { return; }

            game.DrawStyledString(currentTree.Name, new Vector2(BaseGame.GameWindowWidth / 2, 25), TextStyleEnum.SkillLvl, GUI.TextAlignment.CENTER, GlobalFonts.IntroFont2);

            if (currentTree.anim != null)
            {
                var topTextbox = new UI_TileBox(BaseGame.GameWindowRect, GameStatePlayGame.LightGreenTileBoxSource);
                topTextbox.Draw(game);
                currentTree.anim.Draw(game, new Rectangle(100, 200, 128, 128), Color.White, useOffset: true);
            }

            int top = 150;

            // Tabs sit 200 pixels apart starting at x = 150. A hovered tab's index becomes
            // mouseOverSkill, which Update turns into currentSkill on click.
            mouseOverSkill = -1;
            for (int i = 0; i < skillheadings.Count; i++)
            {
                if(BaseGame.mouseInput.MousePosition.Intersects(new Rectangle(top, 10, 190, 40)))
                {
                    mouseOverSkill = i;
                }
                game.DrawStyledString(skillheadings[i], new Vector2(top, 10), (i == currentSkill ? TextStyleEnum.SkillMaxLvl : TextStyleEnum.SkillLvl), GUI.TextAlignment.LEFT, GlobalFonts.IntroFont2);
                top += 200;
            }

            int linetop = 170;

            // Hover state is rebuilt from scratch each frame, and the last hovered box drawn wins.
            selectedLine = null;
            selectedItemToChange = -1;
            onReward = false;

            for (int i = skillOffset; i < currentTree.skillLines.Count; i++)
            {
                // Places the cost row from the window centre. For example, with 3 items and a
                // window 1920 wide, left starts at 960 - 300 = 660 and steps 200 per item.
                var left = BaseGame.GameWindowWidth / 2 - (int)((currentTree.skillLines[i].ItemIDs.Count / 2.0f) * 200);

                for (int j = 0; j < currentTree.skillLines[i].ItemIDs.Count; j++)
                {
                    game.DrawColoredRectangle(new Rectangle(left - 25, linetop - 46, 50, 50), Color.Black * .7f);
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[currentTree.skillLines[i].ItemIDs[j]].spriteIdx, new Point(left, linetop - 20));
                    // Quantity and rating are drawn only when their lists have an entry at j, so
                    // shorter parallel lists do not throw here.
                    if(currentTree.skillLines[i].ItemQuantities.Count > j)
                    {
                        game.DrawString("x " + currentTree.skillLines[i].ItemQuantities[j], new Vector2(left + 40, linetop - 30), Color.Black);
                    }
                    if (currentTree.skillLines[i].ItemRatings.Count > j)
                    {
                        var startleft = left - 40;
                        // Draws one star sprite per rating point, 20 pixels apart.
                        for (int w = 0; w < currentTree.skillLines[i].ItemRatings[j]; w++)
                        {
                            UI_Helpers.DrawCenteredSprite(game, 7101, new Point(startleft + (w * 20), linetop + 55), Color.White);
                        }
                    }
                    if (UI_Helpers.DrawCenteredMiniBoxIsMouseOver(game, LootManager.FullItemLookup[currentTree.skillLines[i].ItemIDs[j]].Name, new Point(left, linetop)))
                    {
                        selectedLine = currentTree.skillLines[i];
                        selectedItemToChange = j;
                    }
                    left += 200;
                }

                // The reward sits 100 pixels left of centre, below the cost row.
                left = BaseGame.GameWindowWidth / 2 - 100;

                linetop += 60;

                var onRewardInternal = false;

                // Non-public lines get a purple backing; the D key toggles this flag.
                if (currentTree.skillLines[i].Public == false)
                {
                    game.DrawColoredRectangle(new Rectangle(left - 75, linetop, 150, 50), Color.Purple);
                }

                // A skill reward shows the SkillID name when RewardUID is a defined value. An item
                // reward shows its sprite and name when the id is in the item lookup. Anything
                // else shows ???.
                if (currentTree.skillLines[i].GivesSkill)
                {
                    if(Enum.IsDefined(typeof(SkillID), currentTree.skillLines[i].RewardUID))
                    {
                        onRewardInternal = UI_Helpers.DrawCenteredMiniBoxIsMouseOver(game, ((SkillID)currentTree.skillLines[i].RewardUID).ToString(), new Point(left, linetop));
                        linetop += 40;
                    }
                    else
                    {
                        onRewardInternal = UI_Helpers.DrawCenteredMiniBoxIsMouseOver(game, "???", new Point(left, linetop));
                    }
                }
                else if (LootManager.FullItemLookup.ContainsKey(currentTree.skillLines[i].RewardUID))
                {
                    linetop += 40;
                    //sprite
                    game.DrawColoredRectangle(new Rectangle(left - 25, linetop - 46, 50, 50), Color.Black * .7f);
                    UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[currentTree.skillLines[i].RewardUID].spriteIdx, new Point(left, linetop - 20));
                    onRewardInternal = UI_Helpers.DrawCenteredMiniBoxIsMouseOver(game, LootManager.FullItemLookup[currentTree.skillLines[i].RewardUID].Name, new Point(left, linetop));
                    linetop += 40;
                }
                else
                {
                    onRewardInternal = UI_Helpers.DrawCenteredMiniBoxIsMouseOver(game, "???", new Point(left, linetop));
                }
                if (onRewardInternal)
                {
                    onReward = true;
                    selectedLine = currentTree.skillLines[i];
                }

                // Fixed gap before the next line; linetop grows by the extra 40s above only when a
                // reward is recognised.
                linetop += 90;
            }
        }
    }
}
