/*
 * Shows the skill screen: a row of eight skill headings, the skill tree of the selected heading,
 * and a timed sequence played when a skill is completed. Headings without CanView are drawn greyed
 * out and are skipped by clicks, shoulder buttons and Tab. SetupForSkillComplete starts the
 * completion sequence, during which Update only advances a frame counter. That counter shakes the
 * tree, grants the reward, clears progress and shows a completion text until the player dismisses
 * it. Static helpers check whether a level may be used and draw an item sprite with a hover test.
 */
using System.Collections.Generic;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor
{
    class HeadingBox
    {
        /// <summary>
        /// Draws one heading and stores its rectangle for IsMouseOver. A hidden heading draws an
        /// inactive box and returns early, so its stored rectangle stays as it was, which is empty
        /// if it was never viewable.
        /// </summary>
        internal void Draw(BaseGame game, bool highlight, bool canMouseHighlight)
        {
            if (!CanView)
            {
                UI_Helpers.DrawInactiveCenteredMiniBox(game, Name, boxCenter);
                return;
            }

           drawpos = UI_Helpers.DrawCenteredMiniBox(game, Name, boxCenter, highlight);

           // When hover highlighting is allowed, the box is drawn again highlighted on top of the
           // normal one.
           if (BaseGame.mouseInput.MousePosition.Intersects(drawpos) & canMouseHighlight)
           {
               UI_Helpers.DrawCenteredMiniBox(game, Name, boxCenter, true);
           }
        }

        public Point boxCenter;
        public string Name;
        private Rectangle drawpos;
        public bool CanView = true;

        /// <summary>
        /// Tests the mouse against the rectangle from the last Draw, so it lags one frame behind
        /// layout changes.
        /// </summary>
        public bool IsMouseOver
        {
            get
            {
                return BaseGame.mouseInput.MousePosition.Intersects(drawpos);
            }
        }
    }

    class UI_Skill : UI_ScreenBase
    {
        /// <summary>
        /// Index into SkillHeadings; it starts at 3, the Fishing heading.
        /// </summary>
        int CurrentSkill = 3;
            
        internal List<HeadingBox> SkillHeadings;

        /// <summary>
        /// While set, Update runs only the completion sequence, and Draw turns off heading hover
        /// highlights.
        /// </summary>
        bool ActivatedSkillCompleteSequence = false;
        SkillTree currentSkillTree = null;

        SkillTreeManager treeManager = new SkillTreeManager();

        bool mouseOverAccept;
        bool mouseOverClose;
        /// <summary>
        /// Frame counter for the completion sequence. Past 40 and past 60 the tree shake grows,
        /// past 80 the reward step runs once, and 999 ends the sequence.
        /// </summary>
        int skillSequenceHackiness = 0;
        /// <summary>
        /// Non-empty while a completion message is on screen; Update waits for it to be dismissed
        /// before doing anything else.
        /// </summary>
        string SkillCompleteText = "";

        /// <summary>
        /// Game time in seconds before which a held up or down input cannot move the highlight
        /// again; -1 means no wait.
        /// </summary>
        internal double heldDelay = -1;



        public UI_Skill(PlayerEntity parent) : base(parent)
        {
            SkillHeadings = new List<HeadingBox>();
            SkillHeadings.Add(new HeadingBox { Name = "Garden" });
            SkillHeadings.Add(new HeadingBox { Name = "Explore", CanView = false });
            SkillHeadings.Add(new HeadingBox { Name = "Nature", CanView = false});
            SkillHeadings.Add(new HeadingBox { Name = "Fishing" });
            SkillHeadings.Add(new HeadingBox { Name = "Melee" });
            SkillHeadings.Add(new HeadingBox { Name = "Ranged", CanView = false });
            SkillHeadings.Add(new HeadingBox { Name = "Cooking" });
            SkillHeadings.Add(new HeadingBox { Name = "Bard", CanView = false });

            // The tree for the starting heading is loaded here so Update and Draw have a tree
            // before any heading is chosen.
            currentSkillTree = treeManager.GetSkillTree(CurrentSkill);
        }

        internal override void ResolutionChange()
        {
            if (SkillHeadings != null)
            {
                for (int i = 0; i < SkillHeadings.Count; i++)
                {
                    // Headings sit 150 pixels apart, centred on the window: at a width of 1920 the
                    // first centre is x 435 and the eighth is 1485, whose midpoint is 960.
                    SkillHeadings[i].boxCenter = new Microsoft.Xna.Framework.Point((BaseGame.GameWindowWidth / 2) - (150 * 3) - 75 + (i * 150), 50);
                }
            }
        }

        internal override void Update()
        {
            BaseGame.EnableBlur = true;
            CommonUpdate();

            if (ActivatedSkillCompleteSequence)
            {
                // A shown message halts the counter. Escape, or accept or a click on the accept
                // hint while buttonDownOnUI is set, clears the text; nothing else runs this frame.
                if (SkillCompleteText != "")
                {
                    if (BaseGame.WasKeyPressed(Keys.Escape, false) || ( buttonDownOnUI && ( GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()) ) ) )
                    {
                        SkillCompleteText = "";
                    }
                    return;
                }
                skillSequenceHackiness++;

                // The reward branch sets 999, so the sequence ends on the first counting frame
                // after its message is cleared.
                if (skillSequenceHackiness >= 999)
                {
                    ActivatedSkillCompleteSequence = false;
                }
                else if (skillSequenceHackiness > 80)
                {
                    // Heading 6 (Cooking) hands its reward over as a pickup and ends the sequence
                    // at once. Every other heading records the reward UID as an acquired skill and
                    // shows that skill's text.
                    if (CurrentSkill == 6)
                    {
                        ActivatedSkillCompleteSequence = false;
                        GameStatePlayGame.player.HandleSimplePickupableObject(new SimplePickupableObject(GameStatePlayGame.saveData.PlayerData.GetSkillProgressReward(CurrentSkill)));
                        buttonDownOnUI = false;

                    }
                    else
                    {
                        skillSequenceHackiness = 999;
                        int acquiredSkillUID = GameStatePlayGame.saveData.PlayerData.GetSkillProgressReward(CurrentSkill);
                        SkillCompleteText = TextManager.GiveMeTextFromSingleLineGroup(GameStatePlayGame.saveData.PlayerData.GetSkillTag(CurrentSkill), true, "");
                        GameStatePlayGame.saveData.PlayerData.AcquiredSkills.Add(acquiredSkillUID);
                    }

                    // The reward and text above are read before this clears the skill's progress.
                    GameStatePlayGame.saveData.PlayerData.ClearSkillProgress(CurrentSkill);
                    
                    currentSkillTree.ShakeSkillToComplete = 0;
                    GameStatePlayGame.UIIncludedFadeIn(0.5, Color.White);
                }
                else if (skillSequenceHackiness > 60)
                {
                    currentSkillTree.ShakeSkillToComplete = 3;
                }
                else if (skillSequenceHackiness > 40)
                {
                    currentSkillTree.ShakeSkillToComplete = 2;
                }

                return;
            }

            if (IsExitKeyPressed() || (mouseOverClose && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                Finished = true;
            }
            for (int i = 0; i < SkillHeadings.Count; i++)
            {
                if (SkillHeadings[i].IsMouseOver && SkillHeadings[i].CanView && GameStatePlayGame.IsPrimaryMouseButtonClicked())
                {
                    CurrentSkill = i;
                    SetCurrentSkillTreeForSkill();
                }
            }

            SkillTreeUpdate();

       
        }

        private void SkillTreeUpdate()
        {
            if (BaseGame.WasButtonPressed(Buttons.LeftShoulder))
            {
                MoveToLeftSkill();
            }
            if (BaseGame.WasButtonPressed(Buttons.RightShoulder))
            {
                MoveToRightSkill();
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                currentSkillTree.MoveHighlightUp();
            }
            if (BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                currentSkillTree.MoveHighlightDown();
            }
            if (BaseGame.WasKeyPressed(Keys.Tab, false))
            {
                if (BaseGame.IsShiftDown())
                {
                    MoveToLeftSkill();
                }
                else
                {
                    MoveToRightSkill();
                }
            }
            // Holding up or down moves the highlight once, then waits
            // INVENTORY_HELD_TIME_TILL_MOVE seconds before repeating. Releasing both resets the
            // wait to -1, so the next press acts on the same frame.
            if (BaseGame.gametime.TotalGameTime.TotalSeconds > heldDelay)
            {
                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN))
                {
                    currentSkillTree.MoveHighlightDown();
                }
                if (GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP))
                {
                    currentSkillTree.MoveHighlightUp();
                }

                if ((GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_DOWN) || GameStatePlayGame.keybindings.IsMappingDown(MappingLookup.UI_UP)))
                {
                    heldDelay = BaseGame.gametime.TotalGameTime.TotalSeconds + UI_ItemBox.INVENTORY_HELD_TIME_TILL_MOVE;
                }
                else
                {
                    heldDelay = -1;
                }
            }

            if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) || (mouseOverAccept && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
            {
                // Accept starts skill talk only when buttonDownOnUI is set and the targeted sim
                // exists and is a master.
                if (buttonDownOnUI && GameStatePlayGame.player.TargetedSim != null && GameStatePlayGame.player.TargetedSim.IsMaster())
                {
                    GameStatePlayGame.player.PrepForSkillTalk(GameStatePlayGame.player.TargetedSim);
                }
            }

            currentSkillTree.Update();
        }

        private void MoveToRightSkill()
        {
            // Steps right with wrap-around and keeps stepping past hidden headings: from 6
            // (Cooking) it passes 7 (Bard, hidden) and lands on 0 (Garden). At least one heading
            // must be viewable or the loop does not end.
            CurrentSkill = CurrentSkill == SkillHeadings.Count - 1 ? 0 : CurrentSkill + 1;

            while (!SkillHeadings[CurrentSkill].CanView)
            {
                CurrentSkill = CurrentSkill == SkillHeadings.Count - 1 ? 0 : CurrentSkill + 1;
            }
            SetCurrentSkillTreeForSkill();
        }

        private void SetCurrentSkillTreeForSkill()
        {
            SoundManager.PlaySound("UITick");    
            currentSkillTree = treeManager.GetSkillTree(CurrentSkill);
        }

        private void MoveToLeftSkill()
        {
            // Mirror of the right step: from 0 (Garden) it wraps to 7 (Bard, hidden) and lands on
            // 6 (Cooking).
            CurrentSkill = CurrentSkill == 0 ? SkillHeadings.Count - 1 : CurrentSkill - 1;
            while (!SkillHeadings[CurrentSkill].CanView)
            {
                CurrentSkill = CurrentSkill == 0 ? SkillHeadings.Count - 1 : CurrentSkill - 1;
            }
            SetCurrentSkillTreeForSkill();
        }

        internal override void Draw(BaseGame game)
        {
            // Shoulder button hints are drawn only when a controller was used last, matching the
            // LB and RB handling in SkillTreeUpdate.
            if (BaseGame.LastUsedController)
            {
                ((UIElementSetting)UIPositionManager.Status_LB).Draw(game);
                ((UIElementSetting)UIPositionManager.Status_LBText).Draw(game);
                ((UIElementSetting)UIPositionManager.Status_RB).Draw(game);
                ((UIElementSetting)UIPositionManager.Status_RBText).Draw(game);
            }

            UI_Helpers.DrawBoxCommon(game, "SKILLS", new Microsoft.Xna.Framework.Point(560, -4), 7616, new Microsoft.Xna.Framework.Point(-19, 20), TextStyleEnum.Title);
            for (int i = 0; i < SkillHeadings.Count; i++)
            {
                SkillHeadings[i].Draw(game, i == CurrentSkill, !ActivatedSkillCompleteSequence);
            }
            currentSkillTree.Draw(game);

            if (GameStatePlayGame.player.TargetedSim != null && GameStatePlayGame.player.TargetedSim.IsMaster())
            {
                // The accept hint, and its hover flag, appear only while a master is targeted.
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Skill_ReturnToGifting, MappingLookup.UI_ACCEPT, Buttons.A);
            }
            if (GameStatePlayGame.player.playerMode == PlayerMode.AnyKeyDismissRead)
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.8f);
            }

            mouseOverClose = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Skill_Close, "Esc", Buttons.B);

            if (ActivatedSkillCompleteSequence)
            {
                if (skillSequenceHackiness > 80)
                {
                    game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.White * (1f - ((skillSequenceHackiness - 80) * 0.025f)));
                }
            }

            if (SkillCompleteText != "")
            {
                game.DrawColoredRectangle(BaseGame.GameWindowRect, Color.Black * 0.8f);
                UI_Helpers.DrawBoxWithText(game, SkillCompleteText, new Point(0, 200), GameStatePlayGame.CompleteDarkTileBoxSource);
                // Drawn after the other accept hint, so while a message shows, this hint's hover
                // state is the one Update reads.
                mouseOverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Skill_Complete, MappingLookup.UI_ACCEPT, Buttons.A);
            }
        }

        /// <summary>
        /// Starts the completion sequence for a skill index. It loads the tree, sets the first
        /// shake level and resets the counter. It also clears buttonDownOnUI, so accept checks
        /// gated on it fail until it is set again.
        /// </summary>
        internal void SetupForSkillComplete(int skillID)
        {
            CurrentSkill = skillID;
            currentSkillTree = treeManager.GetSkillTree(CurrentSkill);
            currentSkillTree.ShakeSkillToComplete = 1;
            skillSequenceHackiness = 0;
            ActivatedSkillCompleteSequence = true;
            buttonDownOnUI = false;

            SoundManager.PlaySound("UnlockingSkill");

            // For headings 6, 3 and 0, when the pending reward equals the listed value, a
            // first-skill message is shown before the counter runs. For heading 6 this is the only
            // message the sequence shows.
            if (CurrentSkill == 6 && GameStatePlayGame.saveData.PlayerData.GetSkillProgressReward(6) == 42)
            {
                SkillCompleteText = TextManager.GiveMeTextFromSingleLineGroup("Mother HubbardFIRST_SKILL", true, "");
            }
            else if (CurrentSkill == 3 && GameStatePlayGame.saveData.PlayerData.GetSkillProgressReward(3) == 0)
            {
                SkillCompleteText = TextManager.GiveMeTextFromSingleLineGroup("TwigFIRST_SKILL", true, "");
            }
            else if (CurrentSkill == 0 && GameStatePlayGame.saveData.PlayerData.GetSkillProgressReward(0) == 0)
            {
                SkillCompleteText = TextManager.GiveMeTextFromSingleLineGroup("MarshtytFIRST_SKILL", true, "");
            }

        }

        /// <summary>
        /// Sandbox saves allow any known map that is not hidden, or any known map in debug mode.
        /// Other saves allow only known maps in region 0. An unknown level is never eligible.
        /// </summary>
        public static bool CheckLevelEligibility(int associatedLevel)
        {
            if (GameStatePlayGame.saveData.PlayerData.EnteredSandbox)
            {                
                if (GameStatePlayGame.Overview.MapLookup.ContainsKey(associatedLevel) && (BaseGame.IsDebugEnabled|| ( !GameStatePlayGame.Overview.MapLookup[associatedLevel].HiddenMap)))
                {
                    return true;
                }
            }
            else
            {
                if (GameStatePlayGame.Overview.MapLookup.ContainsKey(associatedLevel) && GameStatePlayGame.Overview.MapLookup[associatedLevel].RegionID == 0)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Draws the item's sprite centred on the point and returns true when the mouse is over it;
        /// an unknown item draws nothing and returns false.
        /// </summary>
        public static bool DrawItem(BaseGame game, int itemToLookup, int centerX, int centerY)
        {
            if (LootManager.FullItemLookup.ContainsKey(itemToLookup))
            {
                var drawn = UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game, LootManager.FullItemLookup[itemToLookup].spriteIdx,
                                                                                 new Point(centerX, centerY));
    
                if (drawn.Intersects(BaseGame.mouseInput.MousePosition))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Selects the first skill tree found whose CharacterID matches; with no match, the current
        /// skill stays as it was. Unlike heading switches, this plays no sound.
        /// </summary>
        internal void PrepForNPCInfoLearned(int npcID)
        {
            foreach (KeyValuePair<int, SkillTree> pair in SkillTreeManager.SkillTreesLookup)
            {
                if (pair.Value.CharacterID == npcID)
                {
                    CurrentSkill = pair.Key;
                    currentSkillTree = treeManager.GetSkillTree(CurrentSkill);
                    return;
                }
            }
        }
    }
}
