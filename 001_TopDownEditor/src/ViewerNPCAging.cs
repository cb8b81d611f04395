/*
 * An editor screen for previewing how permanent NPCs age over in-game years. The constructor
 * collects NPCs that have an aging setup into a list sorted by age, and raises red banners for
 * missing aging sprites or stage versions. Left and Right change CURRENT_YEAR and refresh the
 * listed NPCs' sprites, and R re-sorts them by region. DrawOverlay paints the list as a wrapping
 * grid, and Cleanup resets the year to 1 and unbinds the keys.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    class ViewerNPCAging : EditorMode
    {
        /// <summary>
        /// npcs holds the NPCs with an aging setup, which are the ones drawn and refreshed;
        /// npcsToAge gathers NPCs without a setup that still need stage versions.
        /// </summary>
        List<ScriptSim_NPC> npcs = new List<ScriptSim_NPC>();
        List<ScriptSim_NPC> npcsToAge = new List<ScriptSim_NPC>();

        public ViewerNPCAging()
        {
            IsMainViewVisible = false;

            if (!GameStateGameModeEditor.PreviewingPlayerMovement)
            {
                SimManager.LoadSims();
            }

            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                AgingSetup setup = CharacterManager.GetAgingCharacter(SimManager.PermanentSims[i].AnimComp.GetFirstCharacterInfo());

                if (setup != null)
                {
                    ScriptSim_NPC npc = SimManager.PermanentSims[i] as ScriptSim_NPC;

                    if (npc != null)
                    {
                        npcs.Add(npc);
                    }
                    else
                    {
                        BaseGame.AddBanner("non npc with aging???", Color.Red);
                    }

                    // This check runs for every sim with an aging setup, including
                    // non-ScriptSim_NPC ones, by looking for Aging in the default sprite's texture
                    // path.
                    if (!BaseGame.allSprites.GetExpandedSprite(SimManager.PermanentSims[i].AnimComp.GetDefaultSprite()).GetTexturePath().Contains("Aging"))
                    {
                        BaseGame.AddBanner("Base sprite not using aging for " + SimManager.PermanentSims[i].Name, Color.Red);
                    }
                }
                else
                {
                    // not in the aging list!!

                    // all valid to age / all npcs that can at least be elderly
                    {
                        // Sims without an aging setup are skipped if they are special secret
                        // characters, the Sibling, Uncle_Bill, or already at ElderChange age or
                        // older.
                        if (!UI_NPCOverview.SpecialSecretCharacter.Contains(SimManager.PermanentSims[i].UniqueID))
                        {
                            if (!SimManager.PermanentSims[i].IsNPC(NPCLookup.Sibling) && !SimManager.PermanentSims[i].IsNPC(NPCLookup.Uncle_Bill))
                            {
                                ScriptSim_NPC npc = SimManager.PermanentSims[i] as ScriptSim_NPC;
                                if (npc != null && npc.Age < ScriptSim_NPC.ElderChange)
                                {
                                    npcsToAge.Add(npc);

                                    // The three checks are independent, not else-if, so one NPC
                                    // raises a banner for each threshold its age is below.
                                    if (npc.Age < ScriptSim_NPC.KidChange)
                                    {
                                        BaseGame.AddBanner("Need " + npc.Name + "_Kid version", Color.Red);
                                    }

                                    if (npc.Age < ScriptSim_NPC.AdultChange)
                                    {
                                        BaseGame.AddBanner("Need " + npc.Name + "_Adult version", Color.Red);
                                    }

                                    if (npc.Age < ScriptSim_NPC.ElderChange)
                                    {
                                        BaseGame.AddBanner("Need " + npc.Name + "_Elder version", Color.Red);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            npcs.Sort((ScriptSim_NPC x, ScriptSim_NPC y) => { return x.Age.CompareTo(y.Age); });

            // Cleanup removes these bindings with the same keys and handlers.
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Left, KeyBindingType.DOWN, 0.2), PressLeft);
            BaseGame.inputManager.AddKeyAction(new KeyBinding(0, Keys.Right, KeyBindingType.DOWN, 0.2), PressRight);
        }

        /// <summary>
        /// regionOrder is set by the R key and never cleared in this class; it makes DrawNPCs
        /// insert region labels.
        /// </summary>
        bool regionOrder = false;

        internal override void Cleanup()
        {
            base.Cleanup();
            // Resetting to year 1 and refreshing leaves the NPCs' sprites at year 1 after the
            // viewer closes.
            GameStatePlayGame.CURRENT_YEAR = 1;
            RefreshSimAge();

            BaseGame.inputManager.RemoveKeyAction(0, Keys.Left, PressLeft);
            BaseGame.inputManager.RemoveKeyAction(0, Keys.Right, PressRight);
        }

        internal void PressLeft()
        {
            // Year 1 is the floor; at year 1, Left only refreshes the sprites.
            if (GameStatePlayGame.CURRENT_YEAR > 1)
            {
                GameStatePlayGame.CURRENT_YEAR--;
            }

            RefreshSimAge();
        }

        private void RefreshSimAge()
        {
            // Calls HandleCharacterSprite on each NPC in npcs; both year handlers and Cleanup call
            // this after changing CURRENT_YEAR.
            for (int i = 0; i < npcs.Count; i++)
            {
                npcs[i].HandleCharacterSprite();
            }
        }

        internal void PressRight()
        {
            GameStatePlayGame.CURRENT_YEAR++;

            RefreshSimAge();
        }

        public override void Update()
        {
            ExitModeCheck();

            if (BaseGame.WasKeyPressed_Old(Keys.R, false))
            {
                // Region order replaces age order in place; List.Sort is unstable, so NPCs in the
                // same region keep no guaranteed order.
                npcs.Sort((ScriptSim_NPC x, ScriptSim_NPC y) => { return x.EditorGetAssociatedRegion().CompareTo(y.EditorGetAssociatedRegion()); });
                regionOrder = true;
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            game.DrawColoredRectangle(BaseGame.GameWindowRect, GameStatePlayGame.GRASS_COLOR);
            game.DrawStyledString("Year " + GameStatePlayGame.CURRENT_YEAR + " [" + npcs.Count + " affected ingame]", new Vector2(BaseGame.GameWindowWidth / 2, 25), TextStyleEnum.TitleGame, GUI.TextAlignment.CENTER, null);
            Point p = new Point(10, 40);
            DrawNPCs(game, p, npcs);
        }

        private void DrawNPCs(BaseGame game, Point location, List<ScriptSim_NPC> npclist)
        {
            // Reads npclist[0] unconditionally, so the list must hold at least one NPC; the first
            // region label is drawn even in age order.
            int lastregion = npclist[0].EditorGetAssociatedRegion();
            game.DrawStyledString("Region: " + (RegionRep)npclist[0].EditorGetAssociatedRegion(), new Vector2(10, 10), TextStyleEnum.UI_Descript, GUI.TextAlignment.TOP_LEFT, null);

            for (int i = 0; i < npclist.Count; i++)
            {
                // Each NPC gets a 128-pixel cell: the portrait at its corner, the age centred 64
                // px right and 120 px down, and "No elder" 20 px lower when ElderID is -1.
                npclist[i].AnimComp.EditorDraw(game, location);

                game.DrawStyledString(npclist[i].GetCurrentAge() + "yo", new Vector2(location.X + 64, location.Y + 120), TextStyleEnum.TitleGame, GUI.TextAlignment.CENTER, null);

                AgingSetup setup = CharacterManager.GetAgingCharacter(npclist[i].AnimComp.GetFirstCharacterInfo());

                if (setup != null && setup.ElderID == -1)
                {
                    game.DrawStyledString("No elder", new Vector2(location.X + 64, location.Y + 140), TextStyleEnum.UI_Locked, GUI.TextAlignment.CENTER, null);
                }

                location.X += 128;

                // Wraps when the next cell would start within 128 px of the right edge; at width
                // 1280, cells start at x 10, 138 … 1034, giving nine per row.
                if (location.X > BaseGame.GameWindowWidth - 128)
                {
                    location.X = 10;
                    location.Y += 128;

                }

                if (regionOrder)
                {
                    // The test runs after the current NPC is drawn and placed. On a region change,
                    // its label goes under the current row and the next NPC starts a row 160 px
                    // lower.
                    if (lastregion != npclist[i].EditorGetAssociatedRegion())
                    {
                        game.DrawStyledString("Region: " + (RegionRep)npclist[i].EditorGetAssociatedRegion(), new Vector2(10, location.Y + 138), TextStyleEnum.UI_Descript, GUI.TextAlignment.TOP_LEFT, null);
                        lastregion = npclist[i].EditorGetAssociatedRegion();
                        location.X = 10;
                        location.Y += 160;
                    }
                }
            }
        }
    }
}
