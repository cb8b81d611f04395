/*
 * Player status screen with three tabs (player, family when a partner is set, and NPC) plus a
 * full-screen details overlay listing food, boon and jinx effects. InitForUse snapshots the active
 * food buff and each goddess's boons and jinxes into StatusDisplayInfo lists that Draw reads
 * afterwards, so the lists reflect the state when the screen opened. Draw performs the hit tests
 * and stores hover flags for headings, the details toggle and the close hint, which the next
 * Update consumes, so clicks act on what the previous frame drew. The NPC tab hands its update and
 * drawing to the UI_NPCOverview held in npcOverview, which is initialized together with this
 * screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// One row of the status lists: a sprite index drawn through the expanded-sprite helpers, the
    /// text shown beside it, and an optional remaining time.
    /// </summary>
    class StatusDisplayInfo
    {
        public int Sprite;
        public string Info;
        /// <summary>
        /// -1 means no remaining time is drawn; only the food buff entry is given another value in
        /// InitForUse.
        /// </summary>
        public int HoursLeft = -1;
    }

	public class UI_Status : UI_ScreenBase
	{
        /// <summary>
        /// MAX serves both as the count and as the "no heading hovered" value in mouseOverSection;
        /// Tab cycling depends on the declared order PLAYER, FAMILY, NPC.
        /// </summary>
        enum StatusSection { PLAYER, FAMILY, NPC, MAX}

        /// <summary>
        /// Written by DrawHeading during Draw and read by the following Update; reset at the start
        /// of each Draw so an old hover does not linger.
        /// </summary>
        StatusSection mouseOverSection = StatusSection.MAX;

        /// <summary>
        /// Starts as PLAYER, the enum's zero value.
        /// </summary>
        StatusSection currentSection;
        bool mouseOverExit;
        bool mouseOverToggle;
        /// <summary>
        /// While true, Draw shows only the effects overlay, and a close request hides the overlay
        /// before it can close the screen.
        /// </summary>
        bool showDetails;

        /// <summary>
        /// Rebuilt on every InitForUse; null until the screen has been initialized once.
        /// </summary>
        List<StatusDisplayInfo> foodEffects;
        List<StatusDisplayInfo> boonEffects;
        List<StatusDisplayInfo> jinxEffects;

        public UI_NPCOverview npcOverview;

        public UI_Status(PlayerEntity parent) : base(parent)
        {
            npcOverview = new UI_NPCOverview(parent);
        }

        public override bool InitForUse()
        {
            foodEffects = new List<StatusDisplayInfo>();
            // At most one food entry exists, taken from the active buff: a TraitEffect supplies
            // its own known-info text, any other buff falls back to its type name with the
            // namespace prefix stripped.
            if (_parent.activeBuff != null)
            {
                TraitEffect temp;
                if ((temp = _parent.activeBuff as TraitEffect) != null)
                {
                    foodEffects.Add(new StatusDisplayInfo { Sprite = LootManager.FullItemLookup[_parent.activeBuff.PickupID].spriteIdx, Info = temp.GetKnownInfo() });
                }
                else
                {
                    foodEffects.Add(new StatusDisplayInfo { Sprite = LootManager.FullItemLookup[_parent.activeBuff.PickupID].spriteIdx, Info = _parent.activeBuff.ToString().Replace("TopDownEditor.", "") });
                }
                // Applies to the entry just added, which is the last one in the list.
                foodEffects[foodEffects.Count - 1].HoursLeft = _parent.activeBuff.TimeLimit.GetHoursLeft();
            }

            boonEffects = new List<StatusDisplayInfo>();
            jinxEffects = new List<StatusDisplayInfo>();


            // Goddess ids 0 through 5 are cast to the Goddess enum inside the helpers; boons and
            // jinxes are appended in id order.
            for(int i = 0; i < 6; i++)
            {
                AddListOfBoonEffects(boonEffects, i);
                AddListOfJinxEffects(jinxEffects, i);
            }
        
            npcOverview.InitForUse();
            
            return base.InitForUse();
        }


        /// <summary>
        /// The thresholds are tested independently, so a segment count that passes several of them
        /// adds one entry per threshold passed, stacking entries for higher counts; the fourth
        /// threshold adds the blessing text with its own sprite.
        /// </summary>
        private void AddListOfBoonEffects(List<StatusDisplayInfo> boonEffects, int goddessID)
        {

            int goddessOffering = GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)goddessID);
            if (goddessOffering >= GoddessOffering.FIRST_EFFECT)
            {
                boonEffects.Add(new StatusDisplayInfo { Sprite = 18278, Info = GoddessOffering.GetFirstBoonText((Goddess)goddessID) });
            }
            if (goddessOffering >= GoddessOffering.SECOND_EFFECT)
            {
                boonEffects.Add(new StatusDisplayInfo { Sprite = 18278, Info = GoddessOffering.GetSecondBoonText((Goddess)goddessID) });
            }
            if (goddessOffering >= GoddessOffering.THIRD_EFFECT)
            {
                boonEffects.Add(new StatusDisplayInfo { Sprite = 18278, Info = GoddessOffering.GetThirdBoonText((Goddess)goddessID) });
            }
            if (goddessOffering >= GoddessOffering.FOURTH_EFFECT)
            {
                boonEffects.Add(new StatusDisplayInfo { Sprite = 18279, Info = GoddessOffering.GetBlessingText((Goddess)goddessID) });
            }
        }

        /// <summary>
        /// Same pattern for negative segment counts: a count at or below a negated threshold adds
        /// that jinx, one entry per threshold passed, and the fourth adds the curse text with its
        /// own sprite.
        /// </summary>
        private void AddListOfJinxEffects (List<StatusDisplayInfo> jinxeffectlist, int goddessID)
        {
            int goddessOffering = GameStatePlayGame.saveData.PlayerData.offeringData.GetGoddessSegmentCount((Goddess)goddessID);
            if (goddessOffering <= -GoddessOffering.FIRST_EFFECT)
            {
                jinxeffectlist.Add(new StatusDisplayInfo { Sprite = 18280, Info = GoddessOffering.GetFirstJinxText((Goddess)goddessID) });
            }
            if (goddessOffering <= -GoddessOffering.SECOND_EFFECT)
            {
                jinxeffectlist.Add(new StatusDisplayInfo { Sprite = 18280, Info = GoddessOffering.GetSecondJinxText((Goddess)goddessID) });
            }
            if (goddessOffering <= -GoddessOffering.THIRD_EFFECT)
            {
                jinxeffectlist.Add(new StatusDisplayInfo { Sprite = 18280, Info = GoddessOffering.GetThirdJinxText((Goddess)goddessID) });
            }
            if (goddessOffering <= -GoddessOffering.FOURTH_EFFECT)
            {
                jinxeffectlist.Add(new StatusDisplayInfo { Sprite = 18281, Info = GoddessOffering.GetCurseText((Goddess)goddessID) });
            }
        }

		internal override void Update()
		{
            // Requested on every update while this screen is active.
            BaseGame.EnableBlur = true;

            // mouseOverExit comes from the previous Draw. With the details overlay open the first
            // close request only hides it; the next one sets Finished.
            if(IsExitKeyPressed() || ((GameStatePlayGame.IsPrimaryMouseButtonClicked()  && mouseOverExit ) 
                || GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_PLAYER_INFO) ) )
			{
                if(showDetails)
                {
                    showDetails = false;
                }
                else
                {
                    Finished = true;
                }
			}

            // Forward cycling: PLAYER skips FAMILY when Partner is -1, and NPC + 1 equals MAX so
            // it wraps to PLAYER. With a partner the order runs PLAYER, FAMILY, NPC, PLAYER;
            // without one, PLAYER, NPC, PLAYER.
            if ((BaseGame.WasKeyPressed(Keys.Tab) && !BaseGame.IsShiftDown()) || BaseGame.WasButtonPressed(Buttons.RightShoulder))
            {
                if (currentSection == StatusSection.PLAYER)
                {
                    currentSection = (GameStatePlayGame.saveData.PlayerData.Partner != -1) ? StatusSection.FAMILY : StatusSection.NPC;
                }
                else if (currentSection + 1 < StatusSection.MAX)
                {
                    currentSection = currentSection + 1;
                }
                else
                {
                    currentSection = StatusSection.PLAYER;
                }
            }
            else if (BaseGame.WasKeyPressed(Keys.Tab) && BaseGame.IsShiftDown() || BaseGame.WasButtonPressed(Buttons.LeftShoulder))
            {
                // Backward cycling mirrors the forward rules: NPC steps to FAMILY only when a
                // partner exists, and PLAYER - 1 drops below PLAYER so it wraps to NPC.
                if (currentSection == StatusSection.NPC)
                {
                    currentSection = (GameStatePlayGame.saveData.PlayerData.Partner == -1) ? StatusSection.PLAYER : StatusSection.FAMILY;
                }
                else if (currentSection - 1 >= StatusSection.PLAYER)
                {
                    currentSection = currentSection - 1;
                }
                else
                {
                    currentSection = StatusSection.NPC;
                }
            }

            // The details toggle is honoured only on the player tab, using mouseOverToggle from
            // the previous Draw; the NPC tab passes its input on to the overview instead.
            if (currentSection == StatusSection.PLAYER)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.GAME_DISCARD_NOT_USED) || (mouseOverToggle && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    showDetails = !showDetails;
                }
            }
            else if (currentSection == StatusSection.NPC)
            {
                npcOverview.Update();
            }

            // Checked last so a heading click overrides any Tab or shoulder-button change made
            // earlier in the same update. mouseOverSection is MAX unless the previous Draw found
            // the cursor over a heading.
            if (mouseOverSection != StatusSection.MAX && GameStatePlayGame.IsPrimaryMouseButtonClicked())
            {
                currentSection = mouseOverSection;
            }
        }

		internal override void ResolutionChange()
		{

		}

		
		internal override void Draw(BaseGame game)
		{
            // Cleared before the headings are drawn so only a heading under the cursor in this
            // frame can set it.
            mouseOverSection = StatusSection.MAX;
            DrawHeadings(game);

            if (currentSection == StatusSection.PLAYER)
            {
                // The returned hover state is what lets Update toggle the details on a click.
                mouseOverToggle = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Status_ToggleDetails, MappingLookup.GAME_DISCARD_NOT_USED, Buttons.X);

            }

         

            // The overlay replaces the tab content; the toggle hint is drawn again after it so it
            // sits above the dimming rectangle and can still be clicked.
            if (showDetails)
            {
                DrawDetails(game);
                mouseOverToggle = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Status_ToggleDetails, MappingLookup.GAME_DISCARD_NOT_USED, Buttons.X);
                return;
            }
            else
            {
                if (currentSection == StatusSection.PLAYER)
                {
                    UIPositionManager.Status_RelationTopBox.Draw(game);
                    // Name and age boxes are centred horizontally at fixed heights of 100 and 140.
                    UI_Helpers.DrawCenteredMiniBox(game, _parent.Name, new Point(BaseGame.GameWindowWidth / 2, 100), false);
                    UI_Helpers.DrawCenteredMiniBox(game, _parent.Age.ToString(), new Point(BaseGame.GameWindowWidth / 2, 140), false);

                    if (GameStatePlayGame.player.charmEffectActive)
                    {
                        game.DrawStyledString("Charm effect active", new Vector2(BaseGame.GameWindowWidth / 2, 210), TextStyleEnum.ATTENTION_TEXT_WINDOW_IN_GAME, TextAlignment.CENTER);
                    }

             

                    // Each anchor's side of the screen decides, inside DrawIconList, whether its
                    // row of icons grows left or right.
                    DrawIconList(game, UIPositionManager.Status_FoodIcon.OnScreenPosition, foodEffects);
                    DrawIconList(game, UIPositionManager.Status_BoonIcon.OnScreenPosition, boonEffects);
                    DrawIconList(game, UIPositionManager.Status_JinxIcon.OnScreenPosition, jinxEffects);

                    CommonPlayerFamilyDraw(game);
                }
                else if (currentSection == StatusSection.FAMILY)
                {
                    UIPositionManager.Status_RelationTopBox.Draw(game);

                    // The FAMILY tab is reached only through Tab cycling or its heading, and both
                    // require Partner to be set, so this lookup key is a partner id.
                    game.DrawStyledString(SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].Name, UIPositionManager.Status_RelationName.OnScreenPosition.ToVector2(), TextStyleEnum.ATTENTION_TEXT_WINDOW_IN_GAME, TextAlignment.CENTER);
                    game.DrawStyledString(SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].GetCurrentAge().ToString(), UIPositionManager.Status_RelationName.OnScreenPosition.ToVector2() + new Vector2(0, 30), TextStyleEnum.ATTENTION_TEXT_WINDOW_IN_GAME, TextAlignment.CENTER);


                    // The following lines rely on the partner being a ScriptSim_NPC for its
                    // animation, opinion and info preset.
                    var npc = SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner] as ScriptSim_NPC;
                    // Like and hate items share one row: slot k sits at itemsx + itemwidth * k,
                    // likes in slots 0 to 2 and hates in slots 3 to 5 after an extra 60-pixel gap.
                    // With itemsx 400 and width 50, likes land at 400, 450, 500 and hates at 610,
                    // 660, 710.
                    int itemsx = UIPositionManager.Status_RelationLikeItem.OnScreenRect.X;
                    int itemwidth = UIPositionManager.Status_RelationLikeItem.OnScreenRect.Width;
                    int itemy = UIPositionManager.Status_RelationLikeItem.OnScreenRect.Y;



                    // The partner's animation is drawn left of the name, sized by its movement
                    // component's location size.
                    npc.AnimComp.EditorDraw(game, new Rectangle(UIPositionManager.Status_RelationName.OnScreenPosition + new Point(-100, 26), npc.moveComp.Location.Size), npc.UniqueID, false);

                    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47594, UIPositionManager.Status_RelationLikeIcon.OnScreenPosition);
                    UI_Helpers.DrawExpandedSpriteAndGetDrawnSize(game, 47596, UIPositionManager.Status_RelationHateIcon.OnScreenPosition);
                    game.DrawStyledString(npc.Opinion.GetFriendshipRatingContext(), UIPositionManager.Status_RelationHeart.OnScreenPosition.ToVector2(), TextStyleEnum.ATTENTION_TEXT_WINDOW_IN_GAME, TextAlignment.WORLD_LEFT_MIDDLE);
                    // The heart fill comes from the opinion's rating progress, next to the
                    // friendship rating text drawn just before.
                    UI_NPCStatus.DrawOpinionHeart(game, UIPositionManager.Status_RelationHeartIcon.OnScreenPosition, npc.Opinion.GetRatingProgress());

                    // Each liked or hated item is drawn only when the player knows that specific
                    // piece of info about this NPC; slots keep fixed positions, so unknown items
                    // leave gaps.
                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_1, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[0], itemsx, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[0]].Name;
                        }
                    }

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_2, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[1], itemsx + itemwidth, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[1]].Name;
                        }
                    }

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.LIKE_3, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[2], itemsx + itemwidth * 2, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Likes[2]].Name;
                        }
                    }

                    // Pushes the hate slots 60 pixels further right than the like slots to
                    // separate the two groups.
                    itemsx += 60;

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_1, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[0], itemsx + itemwidth * 3, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[0]].Name;
                        }
                    }

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_2, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[1], itemsx + itemwidth * 4, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[1]].Name;
                        }
                    }

                    if (GameStatePlayGame.player.KnowsInfo(InfoType.HATE_3, npc.UniqueID))
                    {
                        if (UI_Skill.DrawItem(game, NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[2], itemsx + itemwidth * 5, itemy))
                        {
                            var itemName = LootManager.FullItemLookup[NPCInfoManager.InfoPresets[npc.NPCInfoPreset].Hates[2]].Name;
                        }
                    }

                    // Shared traits and stats block; because currentSection is FAMILY here, it
                    // shows the partner's values.
                    CommonPlayerFamilyDraw(game);

                  
                }
                else if (currentSection == StatusSection.NPC)
                {
                    // The overview was prepared in InitForUse together with this screen.
                    npcOverview.Draw(game);
                }
            }

			// The hover result feeds the close check in the next Update.
			mouseOverExit = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Status_Close, "Esc", Buttons.B);
		}

        /// <summary>
        /// Lays headings out left to right, each starting where the previous one's drawn width
        /// ended. Without a partner only two headings are drawn, so the start moves 90 pixels
        /// right.
        /// </summary>
        void DrawHeadings(BaseGame game)
        {
            Point headingStart = UIPositionManager.NPCOverview_HeadingStart.OnScreenPosition;
            int width = 134;

            headingStart.X += GameStatePlayGame.saveData.PlayerData.Partner == -1 ? 90 : 0;

            headingStart.X += DrawHeading(game, "PLAYER", new Rectangle(headingStart.X, headingStart.Y, width, 70), StatusSection.PLAYER);

            if (GameStatePlayGame.saveData.PlayerData.Partner != -1)
            {
                headingStart.X += DrawHeading(game, "FAMILY", new Rectangle(headingStart.X, headingStart.Y, width, 70), StatusSection.FAMILY);
            }

            headingStart.X += DrawHeading(game, "NPC", new Rectangle(headingStart.X, headingStart.Y, width, 70), StatusSection.NPC);

            // Shoulder-button hints appear only when a controller was the last input used.
            if (BaseGame.LastUsedController)
            {
                UIPositionManager.Status_LB.Draw(game);
                UIPositionManager.Status_LBText.Draw(game);
                UIPositionManager.Status_RB.Draw(game);
                UIPositionManager.Status_RBText.Draw(game);
            }
        }

        /// <summary>
        /// Draws one heading and returns its drawn width for the caller's layout; as a side effect
        /// it records the hovered section.
        /// </summary>
        int DrawHeading(BaseGame game, string text, Rectangle box, StatusSection section)
        {

            // The big brown heading boxes, the same sprites the mailbox headings use.
            int bgbg = 7616;
            int bgbgselect = 7625;
            int mouseover = 7634;

            // Each section uses its own sprite variant at offset 0, 3 or 6 from each base id, so
            // the selected FAMILY heading uses bgbgselect + 3.
            int offset = (section == StatusSection.PLAYER) ? 0 : (section == StatusSection.FAMILY) ? 3 : 6;

            if (currentSection == section)
            {
                // The returned rectangle replaces box, so the hover test below uses the size
                // actually drawn rather than the 134 by 70 passed in.
                box = UI_Helpers.DrawBoxCommon(game, text, box.Location, bgbgselect + offset, new Point(-19, 20), TextStyleEnum.SKILL_MENU_DESCRIPTION);
            }
            else
            {
                box = UI_Helpers.DrawBoxCommon(game, text, box.Location, bgbg + offset, new Point(-19, 20), TextStyleEnum.SKILL_MENU_DESCRIPTION);
            }

            // The hover variant is drawn over the normal box, and the section is remembered for
            // the click handling in Update.
            if(box.Intersects(BaseGame.mouseInput.MousePosition))
            {
                UI_Helpers.DrawBoxCommon(game, text, box.Location, mouseover + offset, new Point(-19, 20), TextStyleEnum.SKILL_MENU_DESCRIPTION);

                mouseOverSection = section;
            }

            return box.Width;
        }

        /// <summary>
        /// Used by both the player and family tabs; the three trait lines are fixed "???" text.
        /// </summary>
        void CommonPlayerFamilyDraw(BaseGame game)
        {
            var traitBox = new UI_TileBox(UIPositionManager.Status_TraitBox.OnScreenRect, GameStatePlayGame.LightGreenTileBoxSource);
            traitBox.Draw(game);
            UI_Helpers.DrawCenteredMiniBox(game, "Traits", new Point(traitBox.Location.Center.X, traitBox.Location.Y + 30), false);
            UI_Helpers.DrawCenteredMiniBox(game, "???", new Point(traitBox.Location.Center.X, traitBox.Location.Y + 80), false);
            UI_Helpers.DrawCenteredMiniBox(game, "???", new Point(traitBox.Location.Center.X, traitBox.Location.Y + 120), false);
            UI_Helpers.DrawCenteredMiniBox(game, "???", new Point(traitBox.Location.Center.X, traitBox.Location.Y + 160), false);

            var statBox = new UI_TileBox(UIPositionManager.Status_StatBox.OnScreenRect, GameStatePlayGame.LightGreenTileBoxSource);
            statBox.Draw(game);
            // Stats sit in two columns 210 pixels apart, with rows 30 pixels apart starting 40
            // below the box top.
            int left = statBox.Location.X + 30;
            int right = statBox.Location.X + 240;

            var playerStats = GameStatePlayGame.saveData.PlayerData.characterStats;
            int age = _parent.Age;

            // On the family tab the stats and age come from the partner, so age-dependent values
            // are computed for the partner's age.
            if (currentSection == StatusSection.FAMILY)
            {
                var partner = SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner] as ScriptSim_NPC;
                playerStats = partner.stats;
                age = partner.GetCurrentAge();
            }

            // DrawStat highlights Charm's value on the player tab while the charm effect is
            // active.
            DrawStat(game, "Charm", playerStats.GetCharm(age, 100), left, statBox.Location.Y + 40);
            DrawStat(game, "Speed", playerStats.GetSpeed(age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(StatType.SPEED), 100), right, statBox.Location.Y + 40);
            DrawStat(game, "Stamina", playerStats.GetStamina(age), left, statBox.Location.Y + 70);
            DrawStat(game, "Accuracy", playerStats.GetAccuracy(age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(StatType.ACCURACY), 100), right, statBox.Location.Y + 70);
            DrawStat(game, "Strength", playerStats.GetStrength(age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(StatType.STRENGTH)), left, statBox.Location.Y + 100);
            DrawStat(game, "Constitution", playerStats.GetConstitution(age), right, statBox.Location.Y + 100);
            DrawStat(game, "Intelligence", playerStats.GetIntelligence(age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(StatType.INTELLIGENCE)), left, statBox.Location.Y + 130);
            DrawStat(game, "Toughness", playerStats.GetToughness(age), right, statBox.Location.Y + 130);
            DrawStat(game, "Barter", playerStats.GetBarter(age, GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(StatType.BARTER), 100), left, statBox.Location.Y + 160);
            // Virility is shown only from the adult age threshold on, and its trait check passes
            // the HasTrait method of whichever character is being shown.
            if (age >= ScriptSim_NPC.AdultChange)
            {
                if (currentSection == StatusSection.PLAYER)
                {
                    DrawStat(game, "Virility", playerStats.GetVirility(age, _parent.HasTrait), right, statBox.Location.Y + 160);
                }
                else
                {
                    DrawStat(game, "Virility", playerStats.GetVirility(age, SimManager.PermanentSimLookup[GameStatePlayGame.saveData.PlayerData.Partner].HasTrait), right, statBox.Location.Y + 160);
                }
            }
        }

        /// <summary>
        /// Dims the whole window to 70% black, then fills three columns at x 50, 460 and 900, each
        /// restarting at y 20 because the helper advances ypos by reference.
        /// </summary>
        void DrawDetails(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.7f);

            int ypos = 20;
            DrawStatusDisplayInfo(game, 50, ref ypos, "Food effects", foodEffects);

            ypos = 20;
            DrawStatusDisplayInfo(game, 460, ref ypos, "Boons", boonEffects);

            ypos = 20;
            DrawStatusDisplayInfo(game, 900, ref ypos, "Jinxes", jinxEffects);
        }

        /// <summary>
        /// Draws a header, then one row per entry, advancing ypos past each row so the caller
        /// learns where the column ended.
        /// </summary>
        void DrawStatusDisplayInfo(BaseGame game, int xpos, ref int ypos, string header, List<StatusDisplayInfo> displayedEffects)
        {
            game.DrawStyledString(header, new Vector2(xpos, ypos), TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
            // The header takes 30 pixels before the first row.
            ypos += 30;
            for (int i = 0; i < displayedEffects.Count; i++)
            {
                UI_Helpers.DrawExpandedSprite(game, displayedEffects[i].Sprite, new Point(xpos, ypos), Color.White);
                // Text sits 80 pixels right of the icon and 15 below its top; the hours line,
                // drawn when HoursLeft is not -1, sits 25 below the top.
                game.DrawStyledString(displayedEffects[i].Info, new Vector2(xpos + 80, ypos + 15), TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
                if (displayedEffects[i].HoursLeft != -1)
                {
                    game.DrawStyledString(displayedEffects[i].HoursLeft + "h left", new Vector2(xpos, ypos + 25), TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
                }
                // Rows advance by twice the sprite's source height minus 4, so a sprite 20 pixels
                // high moves the next row down 36 pixels.
                ypos += (BaseGame.allSprites.expandedSprites[displayedEffects[i].Sprite].sourceSize.Y * 2)-4;
            }
        }

        /// <summary>
        /// Draws icons in a row from the anchor: anchors right of the window centre grow rightward
        /// and the others leftward, so rows on either side extend away from the middle.
        /// </summary>
        void DrawIconList(BaseGame game,Point startIconPosition, List<StatusDisplayInfo>list)
        {
       
           int xItemOffset = 32;
            if (list.Count > 0)
            {
                // Every step uses only the first sprite's width, twice its source width plus 4; a
                // sprite 16 pixels wide gives steps of 36 pixels.
                xItemOffset = (BaseGame.allSprites.expandedSprites[list[0].Sprite].sourceSize.X * 2) + 4;
            }
            bool isOnRight = (BaseGame.GameWindowWidth / 2 < startIconPosition.X);

            for (int i = 0; i < list.Count; ++i)
            {
                UI_Helpers.DrawExpandedSprite(game, list[i].Sprite, startIconPosition, Color.White);

                if (list[i].HoursLeft != -1)
                {
                    game.DrawStyledString(list[i].HoursLeft + "h left", new Vector2(startIconPosition.X, startIconPosition.Y + 25), TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
                }

                startIconPosition.X += isOnRight ? xItemOffset : -xItemOffset;
            }
        }

        /// <summary>
        /// The value column sits 160 pixels right of the label.
        /// </summary>
        void DrawStat(BaseGame game, string name, int value, int x, int y)
        {
            game.DrawStyledString(name, new Vector2(x, y), TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
            game.DrawStyledString(value.ToString(), new Vector2(x + 160, y), currentSection == StatusSection.PLAYER && name == "Charm" && GameStatePlayGame.player.charmEffectActive ? TextStyleEnum.ATTENTION_TEXT_WINDOW_HIGHLIGHT : TextStyleEnum.ATTENTION_TEXT_WINDOW, TextAlignment.WORLD_LEFT_MIDDLE);
        }
    }
}
