/*
 * Shows and changes the NPC info preset of the sim passed to Reset, editing the shared entries in
 * NPCInfoManager.InfoPresets in place. Draw lays out one row for each like slot, hate slot and
 * trait slot, then one row for each single field. When a row is being edited, Draw also shows a
 * picker list beside the rows, and while drawing it records which row or option is under the
 * mouse. Update acts on those recorded hover results, so it always works from what the previous
 * Draw found. A primary click on a row opens its picker, a secondary click resets that field, and
 * a click in the picker writes the hovered value and closes it. Escape or the close button raise
 * the public Finished flag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    class AIInfoPicker
    {
        /// <summary>
        /// Which part of the preset a row or open picker belongs to; NONE marks that no row is
        /// under the mouse.
        /// </summary>
        private enum InfoEdit
        {
            LIKE,
            HATE,
            TRAIT,
            WORKTYPE,
            FRIENDSHIP,
            BIRTHDATE,
            STATS,
            NONE
        }

        /// <summary>
        /// Set by Escape when no picker is open or by the close button; only Reset clears it.
        /// </summary>
        public bool Finished = false;

        /// <summary>
        /// The sim whose preset, sim.NPCInfoPreset, is read and written; it is null until Reset
        /// runs, and both Draw and Update dereference it.
        /// </summary>
        private ScriptSimBase sim;

        /// <summary>
        /// Field being edited while a picker is open; only meaningful when typeToEditIdx is not -1.
        /// </summary>
        private InfoEdit typeToEdit;
        /// <summary>
        /// -1 means no picker is open; otherwise it is the slot index within Likes, Hates or
        /// Traits, or 0 for the single-value fields.
        /// </summary>
        private int typeToEditIdx = -1;
        /// <summary>
        /// Vertical scroll of the open picker list, added to its start y of 50; only the like and
        /// hate pickers change it, and opening or closing a picker sets it back to 0.
        /// </summary>
        private int yoffset = 0;

        /// <summary>
        /// Hover results written by Draw and read by the next Update. With no picker open,
        /// mouseOverEditIdx is the hovered row's slot index. With a picker open, mouseOverType
        /// stays NONE and mouseOverEditIdx holds the hovered option's value: an item UniqueID,
        /// trait value, list position or stat index.
        /// </summary>
        private InfoEdit mouseOverType = InfoEdit.NONE;
        private int mouseOverEditIdx = -1;

        public AIInfoPicker()
        {

        }

        internal void Update()
        {
            // Escape backs out one level: it first closes an open picker, and only when none is
            // open does it end the screen.
            if (BaseGame.WasKeyPressed_Old(Keys.Escape, false) == true)
            {
                if (typeToEditIdx == -1)
                {
                    Finished = true;
                }
                else
                {
                    typeToEditIdx = -1;
                }
            }

            if (typeToEditIdx != -1)
            {
                if (typeToEdit == InfoEdit.LIKE || typeToEdit == InfoEdit.HATE)
                {
                    // Scrolling up moves the list down by 200, but the offset is capped at 50, so
                    // from 0 one notch up gives 50, not 200. Scrolling down has no limit, which
                    // lets the list move up to reveal items that DrawLikeHateList stops drawing
                    // past the window bottom.
                    if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        yoffset += 200;
                        if (yoffset > 50)
                        {
                            yoffset = 50;
                        }
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        yoffset -= 200;
                    }
                }
                else if (typeToEdit == InfoEdit.STATS)
                {
                    // Stats change only through the wheel: one notch adds +1 or -1 to the stat
                    // under the mouse, clamped to 1..20, so Strength 20 plus 1 stays 20. With no
                    // scroll the hovered stat is still rewritten through the clamp, so a stored
                    // value outside 1..20 is pulled into range just by hovering it.
                    int change = 0;
                    if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
                    {
                        change = 1;
                    }
                    else if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
                    {
                        change = -1;
                    }

                    // The cases follow the index order that DrawStats passes to DrawStat, from 0
                    // for Intelligence through 9 for Virility.
                    switch (mouseOverEditIdx)
                    {
                        case 0:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_INTELLIGENCE = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_INTELLIGENCE + change, 1, 20);
                            break;
                        case 1:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STRENGTH = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STRENGTH + change, 1, 20);
                            break;
                        case 2:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STAMINA = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STAMINA + change, 1, 20);
                            break;
                        case 3:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_BARTER = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_BARTER + change, 1, 20);
                            break;
                        case 4:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CHARM = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CHARM + change, 1, 20);
                            break;
                        case 5:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_ACCURACY = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_ACCURACY + change, 1, 20);
                            break;
                        case 6:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CONSTITUTION = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CONSTITUTION + change, 1, 20);
                            break;
                        case 7:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_TOUGHNESS = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_TOUGHNESS + change, 1, 20);
                            break;
                        case 8:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_SPEED = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_SPEED + change, 1, 20);
                            break;
                        case 9:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_VIRILITY = MathHelper.Clamp(NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_VIRILITY + change, 1, 20);
                            break;
                    }
                }

                // A click in the open picker stores the hovered option. mouseOverEditIdx is -1
                // here unless the last Draw found an option under the mouse, because Draw clears
                // it before drawing a picker.
                if (mouseOverEditIdx != -1 && GameStatePlayGame.IsPrimaryMouseButtonJustPressed() == true)
                {
                    switch (typeToEdit)
                    {
                        case InfoEdit.LIKE:
                            // Like and hate slots store the item's UniqueID, which
                            // DrawLikeHateList places in mouseOverEditIdx.
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Likes[typeToEditIdx] = mouseOverEditIdx;
                            break;
                        case InfoEdit.HATE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Hates[typeToEditIdx] = mouseOverEditIdx;
                            break;
                        case InfoEdit.TRAIT:
                            // Traits store the ItemTrait integer value, not the option's list
                            // position.
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Traits[typeToEditIdx] = mouseOverEditIdx;
                            break;
                        case InfoEdit.WORKTYPE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].WorkType = mouseOverEditIdx;
                            break;
                        case InfoEdit.FRIENDSHIP:
                            // The option's list position is cast straight to FriendshipRating, so
                            // option i of GetFriendOptions is stored as rating value i.
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].InitialFriendshipRating = (FriendshipRating)mouseOverEditIdx;
                            break;
                        case InfoEdit.BIRTHDATE:
                            // The birthdate picker draws days around x 450 and seasons around x
                            // 800; day hit boxes end before x 710, so x 710 tells which column
                            // was clicked; both share mouseOverEditIdx.
                            if (BaseGame.mouseInput.MousePosition.X >= 710)
                            {
                                // Picker positions are 0-based but Season counts from 1, so Spring
                                // at position 0 stores 1.
                                NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Season = mouseOverEditIdx + 1;
                            }
                            else
                            {
                                // The "3rd" row is position 2 and stores Day 3.
                                NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Day = mouseOverEditIdx + 1;
                            }
                            break;
                        case InfoEdit.STATS:
                            // Scroll Wheel Change Only
                            break;
                        case InfoEdit.NONE:
                            break;
                    }

                    // Any click with an option hovered closes the picker, including a click on a
                    // stat, which changes nothing.
                    typeToEditIdx = -1;
                    yoffset = 0;
                }
            }

            // This runs after the picker branch, but a click that just closed a picker cannot
            // reopen a row here. While a picker was drawn, HandleLineBox matched no row, so
            // mouseOverType stayed NONE.
            if (typeToEditIdx == -1 && mouseOverType != InfoEdit.NONE)
            {
                if (GameStatePlayGame.IsPrimaryMouseButtonJustPressed() == true)
                {
                    // Opening a picker remembers the hovered row; at this point mouseOverEditIdx
                    // is that row's slot index.
                    typeToEdit = mouseOverType;
                    typeToEditIdx = mouseOverEditIdx;
                    yoffset = 0;
                }
                else if (GameStatePlayGame.IsSecondaryMouseButtonJustPressed() == true)
                {
                    // A secondary click resets the hovered field instead of opening a picker. -1
                    // empties a like, hate or trait slot, and the single fields go back to
                    // WorkType 0, Neutral, and day 1 of season 1; stats have no reset.
                    switch (mouseOverType)
                    {
                        case InfoEdit.LIKE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Likes[mouseOverEditIdx] = -1;
                            break;
                        case InfoEdit.HATE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Hates[mouseOverEditIdx] = -1;
                            break;
                        case InfoEdit.TRAIT:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Traits[mouseOverEditIdx] = -1;
                            break;
                        case InfoEdit.WORKTYPE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].WorkType = 0;
                            break;
                        case InfoEdit.FRIENDSHIP:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].InitialFriendshipRating = FriendshipRating.Neutral;
                            break;
                        case InfoEdit.BIRTHDATE:
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Day = 1;
                            NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Season = 1;
                            break;
                        case InfoEdit.STATS:
                            break;
                        case InfoEdit.NONE:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the rows and any open picker, and records hover state for the next Update; it
        /// needs Reset to have set sim first.
        /// </summary>
        public void Draw(BaseGame game)
        {
            game.DrawStyledString("Enter Info for " + sim.Name, new Vector2(550, 10), TextStyleEnum.HEADER_1, TextAlignment.CENTER, GlobalFonts.HeadingsFont);
            game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(sim.GetDefaultSprite()), new Vector2(480, 2), Color.White);

            int xpos = 50;
            int ypos = 50;


            // Hover type is recomputed every frame; the rows below set it again only when no
            // picker is open.
            mouseOverType = InfoEdit.NONE;

            // Each like row draws the liked item's sprite at x + 300 when GetLike returns an item;
            // otherwise the row shows text only.
            for (int idx = 0; idx < NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Likes.Count; idx++)
            {
                if (NPCInfoManager.GetLike(sim.NPCInfoPreset, idx) != null)
                {
                    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetLike(sim.NPCInfoPreset, idx).spriteIdx, new Point(xpos + 300, ypos));
                }
                // ypos advances by DrawInfoEdit's 64-pixel line height, so with two likes the
                // first hate row starts at 50 + 2 * 64 = 178.
                ypos = DrawInfoEdit(game, xpos, ypos, "Likes " + NPCInfoManager.GetLikeName(sim.NPCInfoPreset, idx), InfoEdit.LIKE, idx);
            }
            for (int idx = 0; idx < NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Hates.Count; idx++)
            {
                if (NPCInfoManager.GetHate(sim.NPCInfoPreset, idx) != null)
                {
                    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, NPCInfoManager.GetHate(sim.NPCInfoPreset, idx).spriteIdx, new Point(xpos + 300, ypos));
                }
                ypos = DrawInfoEdit(game, xpos, ypos, "Hates " + NPCInfoManager.GetHateName(sim.NPCInfoPreset, idx), InfoEdit.HATE, idx);
            }
            for (int idx = 0; idx < NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Traits.Count; idx++)
            {
                ypos = DrawInfoEdit(game, xpos, ypos, "Traits " + NPCInfoManager.GetTraitName(sim.NPCInfoPreset, idx), InfoEdit.TRAIT, idx);
            }

            // Single-value rows use slot index 0, which becomes typeToEditIdx when their picker
            // opens.
            ypos = DrawInfoEdit(game, xpos, ypos, "WorkType " + NPCInfoManager.GetWorkType(sim.NPCInfoPreset), InfoEdit.WORKTYPE, 0);
            ypos = DrawInfoEdit(game, xpos, ypos, "Initial Friendship " + NPCInfoManager.GetInitialFriendship(sim.NPCInfoPreset), InfoEdit.FRIENDSHIP, 0);
            ypos = DrawInfoEdit(game, xpos, ypos, "Birthdate " + NPCInfoManager.GetBirthdate(sim.NPCInfoPreset), InfoEdit.BIRTHDATE, 0);
            ypos = DrawInfoEdit(game, xpos, ypos, "Stats " + NPCInfoManager.GetStats(sim.NPCInfoPreset), InfoEdit.STATS, 0);

            if (typeToEditIdx != -1)
            {
                // Cleared before the picker draws, so only an option hovered in this frame counts
                // as a pick; the picker methods set it while drawing.
                mouseOverEditIdx = -1;
                switch (typeToEdit)
                {
                    case InfoEdit.LIKE:
                    case InfoEdit.HATE:
                        {
                            DrawLikeHateList(game);
                            break;
                        }
                    case InfoEdit.TRAIT:
                        {
                            DrawTraitList(game);
                            break;
                        }
                    case InfoEdit.WORKTYPE:
                        {
                            DrawWorkList(game);
                            break;
                        }
                    case InfoEdit.FRIENDSHIP:
                        {
                            DrawFriendshipList(game);
                            break;
                        }
                    case InfoEdit.BIRTHDATE:
                        {
                            DrawBirthdateList(game);
                            break;
                        }
                    case InfoEdit.STATS:
                        {
                            DrawStats(game);
                            break;
                        }
                }
            }

            // The close button ends the screen whether or not a picker is open.
            if (CameraPlaybackManager.DrawCloseButton(game, new Point(BaseGame.GameWindowWidth - 50, 20)) == true)
            {
                Finished = true;
            }
        }

        /// <summary>
        /// Draws one row label and returns the y for the next row, 64 pixels lower. The label is
        /// white when no picker is open or when this is the row being edited, and dark gray
        /// otherwise.
        /// </summary>
        private int DrawInfoEdit(BaseGame game, int xpos, int ypos, string textToShow, InfoEdit info, int editIdx)
        {
            int lineHeight = 64;

            game.DrawString(textToShow, new Vector2(xpos, ypos), (typeToEditIdx == -1 || (typeToEdit == info && typeToEditIdx == editIdx)) ? Color.White : Color.DarkGray);
            // A hovered row becomes the target of the next Update's click.
            if (HandleLineBox(game, ypos, lineHeight))
            {
                mouseOverType = info;
                mouseOverEditIdx = editIdx;
            }

            ypos += lineHeight;

            return ypos;
        }

        /// <summary>
        /// Ten stat rows sit 30 pixels apart from y 50, so Virility is at 50 + 9 * 30 = 320. The
        /// index passed to DrawStat is what Update's wheel switch matches.
        /// </summary>
        private void DrawStats(BaseGame game)
        {
            int xpos = 450;
            int ypos = 50 + yoffset;

            DrawStat(game, xpos, ypos, "Intelligence = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_INTELLIGENCE, 0);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Strength = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STRENGTH, 1);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Stamina = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_STAMINA, 2);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Barter = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_BARTER, 3);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Charm = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CHARM, 4);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Accuracy = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_ACCURACY, 5);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Constitution = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_CONSTITUTION, 6);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Toughness = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_TOUGHNESS, 7);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Speed = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_SPEED, 8);
            ypos += 30;
            DrawStat(game, xpos, ypos, "Virility = " + NPCInfoManager.InfoPresets[sim.NPCInfoPreset].BASE_VIRILITY, 9);
            ypos += 30;
        }

        private void DrawStat(BaseGame game, int xpos, int ypos, string text, int index)
        {
            game.DrawString(text, new Vector2(xpos, ypos), Color.White);

            // The hover box runs from 40 pixels left of the text to 260 pixels right of it and
            // starts 5 above it, the same as every picker row.
            Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
            if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
            {
                game.DrawRectOutline(Color.Gold, lineBox, 2);

                mouseOverEditIdx = index;
            }
        }

        /// <summary>
        /// Two side-by-side columns share mouseOverEditIdx: 14 days at x 450 and four seasons at x
        /// 800. Update tells them apart by the mouse x.
        /// </summary>
        private void DrawBirthdateList(BaseGame game)
        {
            int xpos;
            int ypos;

            xpos = 450;
            ypos = 50 + yoffset;

            string[] birthDays = new string[] { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th", "9th", "10th", "11th", "12th", "13th", "14th" };
            for (int idx = 0; idx < birthDays.Length; idx++)
            {
                // The current Day is shown in gold; Day is 1-based, so it is compared with idx +
                // 1.
                game.DrawString(birthDays[idx], new Vector2(xpos, ypos), (NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Day == idx + 1) ? Color.Gold : Color.White);

                Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
                if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
                {
                    game.DrawRectOutline(Color.Gold, lineBox, 2);

                    mouseOverEditIdx = idx;
                }

                ypos += 30;

                // Rows stop once they pass the window bottom; this picker does not scroll, since
                // yoffset stays 0 outside the like and hate pickers.
                if (ypos > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }

            // Seasons start at x 800, so their hover boxes begin at 760, right of the day boxes,
            // which end before 710.
            xpos += 350;
            ypos = 50 + yoffset;

            string[] birthSeason = new string[] { "Spring", "Summer", "Autumn", "Winter" };
            for (int idx = 0; idx < birthSeason.Length; idx++)
            {
                game.DrawString(birthSeason[idx], new Vector2(xpos, ypos), (NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Birthdate.Season == idx + 1) ? Color.Gold : Color.White);

                Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
                if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
                {
                    game.DrawRectOutline(Color.Gold, lineBox, 2);

                    mouseOverEditIdx = idx;
                }

                ypos += 30;

                if (ypos > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        private void DrawFriendshipList(BaseGame game)
        {
            int xpos;
            int ypos;

            xpos = 450;
            ypos = 50 + yoffset;

            // The gold option is the one whose position equals the stored rating's integer value.
            string[] friendOptions = NPCInfo.GetFriendOptions();
            for (int idx = 0; idx < friendOptions.Length; idx++)
            {
                game.DrawString(friendOptions[idx], new Vector2(xpos, ypos), ((int)NPCInfoManager.InfoPresets[sim.NPCInfoPreset].InitialFriendshipRating == idx) ? Color.Gold : Color.White);

                Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
                if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
                {
                    game.DrawRectOutline(Color.Gold, lineBox, 2);

                    mouseOverEditIdx = idx;
                }

                ypos += 30;

                if (ypos > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        private void DrawWorkList(BaseGame game)
        {
            int xpos;
            int ypos;

            xpos = 450;
            ypos = 50 + yoffset;

            // WorkType is stored as the option's position in GetWorkOptions, so the order of that
            // list defines the stored values.
            string[] workOptions = NPCInfo.GetWorkOptions();
            for (int idx = 0; idx < workOptions.Length; idx++)
            {
                game.DrawString(workOptions[idx], new Vector2(xpos, ypos), (NPCInfoManager.InfoPresets[sim.NPCInfoPreset].WorkType == idx) ? Color.Gold : Color.White);

                Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
                if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
                {
                    game.DrawRectOutline(Color.Gold, lineBox, 2);

                    mouseOverEditIdx = idx;
                }

                ypos += 30;

                if (ypos > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        private void DrawTraitList(BaseGame game)
        {
            int xpos;
            int ypos;

            xpos = 450;
            ypos = 50 + yoffset;

            // Lists every ItemTrait value; the highlighted one is the value held in the slot being
            // edited, Traits[typeToEditIdx].
            foreach (ItemTrait trait in UtilityFunctions.GetEnumValues<ItemTrait>())
            {
                game.DrawString(trait.ToString(), new Vector2(xpos, ypos), ((int)NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Traits[typeToEditIdx] == (int)trait) ? Color.Gold : Color.White);

                Rectangle lineBox = new Rectangle(xpos - 40, ypos - 5, 300, 30);
                if (lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
                {
                    game.DrawRectOutline(Color.Gold, lineBox, 2);

                    mouseOverEditIdx = (int)trait;
                }

                ypos += 30;

                if (ypos > BaseGame.GameWindowHeight)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Lists giftable items with how many NPCs like and dislike each one. Hovering an item also
        /// lists those NPCs by name, likes at x 900 and dislikes at x 1200.
        /// </summary>
        private void DrawLikeHateList(BaseGame game)
        {
            int xpos = 500;
            int ypos = 50 + yoffset;

            int yHeight = 32;

            // With noHide false, only items that are also in LootManager.EAItems are shown.
            bool noHide = false;

            foreach (var each in LootManager.FullItemLookup)
            {
                // An item must pass the TO_GIFT inventory filter to appear.
                if (Component_Inventory.MatchesFilter(each.Value, FilterForItems.TO_GIFT, false) == true)
                {
                    if (noHide || LootManager.EAItems.Contains(each.Value))
                    {
                        int numLikes = 0;
                        int numDislikes = 0;
                        // Only permanent sims whose type name is NPC are counted, and any reaction
                        // other than LIKE or DISLIKE adds to neither count.
                        for (int simIdx = 0; simIdx < SimManager.PermanentSims.Count; simIdx++)
                        {
                            if (SimManager.PermanentSims[simIdx].GetTypeName() != "NPC")
                                continue;

                            NPCReaction reaction = SimManager.PermanentSims[simIdx].GetReactionToItem(each.Value.UniqueID);
                            if (reaction == NPCReaction.LIKE)
                            {
                                ++numLikes;
                                continue;
                            }
                            else if (reaction == NPCReaction.DISLIKE)
                            {
                                ++numDislikes;
                            }
                        }

                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(each.Value.spriteIdx), new Vector2(xpos - 50, ypos - 5), Color.White);
                        game.DrawString(string.Format("{0} : {1} likes {2} dislikes", each.Value.Name, numLikes, numDislikes), new Vector2(xpos, ypos), IsCurrentItemForSlot(each.Value.UniqueID) ? Color.Gold : Color.White);

                        // The hover box is 400 wide and starts 100 left of the text, so it also
                        // covers the sprite drawn 50 to the left.
                        Rectangle bounds = new Rectangle(xpos - 100, ypos - 5, 400, yHeight);
                        if (bounds.Intersects(BaseGame.mouseInput.MousePosition) == true)
                        {
                            game.DrawRectOutline(Color.Gold, bounds, 2);
                            mouseOverEditIdx = each.Value.UniqueID;

                            // Names start at y 80, because each += 30 runs before its value is
                            // used.
                            int likeYPos = 50;
                            int dislikeYPos = 50;
                            for (int simIdx = 0; simIdx < SimManager.PermanentSims.Count; simIdx++)
                            {
                                if (SimManager.PermanentSims[simIdx].GetTypeName() != "NPC")
                                    continue;

                                // DISLIKE breaks out of the switch to the draw at x 1200; every
                                // other reaction continues with the next sim.
                                switch (SimManager.PermanentSims[simIdx].GetReactionToItem(each.Value.UniqueID))
                                {
                                    case NPCReaction.UNKNOWN:
                                        continue;
                                    case NPCReaction.LIKE:
                                        game.DrawString(SimManager.PermanentSims[simIdx].Name, new Vector2(900, likeYPos += 30), Color.DarkGreen);
                                        continue;
                                    case NPCReaction.DISLIKE:
                                        break;
                                    default:
                                        continue;
                                }
                                game.DrawString(SimManager.PermanentSims[simIdx].Name, new Vector2(1200, dislikeYPos += 30), Color.DarkRed);
                            }
                        }

                        ypos += yHeight;

                        // Drawing ends once the rows pass the window bottom; scrolling down to a
                        // negative yoffset brings later items into view.
                        if (ypos > BaseGame.GameWindowHeight)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tells whether an item is the one already held by the slot being edited; only the like
        /// and hate pickers have such a value, so other fields get false.
        /// </summary>
        private bool IsCurrentItemForSlot(int currentItem)
        {
            switch (typeToEdit)
            {
                case InfoEdit.LIKE:
                    return (NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Likes[typeToEditIdx] == currentItem);
                case InfoEdit.HATE:
                    return (NPCInfoManager.InfoPresets[sim.NPCInfoPreset].Hates[typeToEditIdx] == currentItem);
            }

            return false;
        }

        /// <summary>
        /// Reports whether a full-width row box is hovered and counts as a target; rows never match
        /// while a picker is open. The outline is drawn whenever the box is hovered, but the result
        /// is game.IsActive, so hovering while the window is inactive selects nothing.
        /// </summary>
        private bool HandleLineBox(BaseGame game, int ypos, int yheight)
        {
            Rectangle lineBox = new Rectangle(0, ypos - 5, BaseGame.GameWindowWidth - 40, yheight);
            if (typeToEditIdx == -1 && lineBox.Intersects(BaseGame.mouseInput.MousePosition) == true)
            {
                game.DrawRectOutline(Color.Gold, lineBox, 2);
                
                return game.IsActive;
            }

            return false;
        }

        /// <summary>
        /// Points the screen at a new sim and returns it to the row list; it must run before the
        /// first Draw or Update. yoffset and typeToEdit keep their values, and opening a picker
        /// sets both again.
        /// </summary>
        internal void Reset(ScriptSimBase inSim)
        {
            sim = inSim;

            typeToEditIdx = -1;

            Finished = false;
        }
    }
}
