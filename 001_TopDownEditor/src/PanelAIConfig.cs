/*
 * Edits the AI sims of one map in an editor panel: SetSim loads them from the map's _SIM.txt file,
 * one sim per line, and SaveAI writes them back the same way. RefreshFilteredList rebuilds
 * UIControls from the fixed controls plus one focus button and one remove button per sim that
 * passes the name filter, then ChangeYStart lays everything out. The rows scroll inside a clipped
 * area at most MAX_PANEL_HEIGHT pixels tall; the scroll bar sets the offset, which is clamped so
 * the list cannot scroll past its end. Row clicks raise GoTo or Remove with that row's sim, and
 * SetSim must run before any method that walks Sims.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.IO;

namespace TopDownEditor
{
    public class PanelAIConfig : PanelBase
    {
        /// <summary>
        /// Signature of the GoTo and Remove events, which receive the sim behind the clicked row.
        /// </summary>
        public delegate void GoToHandler(ScriptSimBase sim);

        /// <summary>
        /// Every sim of the map; stays null until SetSim runs, so adding, saving, refreshing and
        /// the location helpers need SetSim first.
        /// </summary>
        private List<ScriptSimBase> Sims = null;
        /// <summary>
        /// Sims whose Name passes NameFilter, in the same order as the row buttons built for them.
        /// </summary>
        public List<ScriptSimBase> FilteredSims = new List<ScriptSimBase>();

        /// <summary>
        /// Sims.Count as seen by the last check in Update; a different count means the list changed
        /// and the rows are rebuilt.
        /// </summary>
        private int simCount = 0;
        private static int MAX_PANEL_HEIGHT = 200;
        private static int CONTROL_OBJECT_HEIGHT = 20;

        /// <summary>
        /// Empty or whitespace means no filtering; otherwise a case-sensitive substring match on
        /// Name.
        /// </summary>
        private string NameFilter = "";
        /// <summary>
        /// Index in UIControls of the first focus button; the N focus buttons come first, then the
        /// N remove buttons.
        /// </summary>
        private int simOffsetIdx = 0;

        private GUIControlScrollBar scrollBar;
        private GUIControlButton AddSimButton;
        private GUIControlDropdown SimTypeDropdown;
        /// <summary>
        /// Both type dropdowns share one rectangle; only the one matching the chosen sim type is
        /// added to UIControls and drawn.
        /// </summary>
        private GUIControlDropdown CreatureTypeDropdown, AnimalTypeDropdown;
        public event GoToHandler GoTo;
        public event GoToHandler Remove;
        /// <summary>
        /// Visible part of the row list, just below the fixed controls; used for clipping in Draw,
        /// for hit tests in IsClickInPanel and for gating scroll input in Update.
        /// </summary>
        private Rectangle scissorRect = new Rectangle();

        public PanelAIConfig(int x, int y) : base(x, y, "AI")
        {
            AddSimButton = new GUIControlButton(new Rectangle(x + 10, y, 100, 30), "Add New Sim", TextLocation.MiddleMiddle);
            AddSimButton.Clicked += AddSim_Clicked;

            SimTypeDropdown = new GUIControlDropdown(new Rectangle(x + 10, y + 30, 180, 30), "Sim", new string[] { "Animal", "Creature", "NPC" }, 0);
            CreatureTypeDropdown = new GUIControlDropdown(new Rectangle(x + 10, y + 60, 180, 30), "Creature Type", ScriptSim_Creature.GetTypes(), 0);
            AnimalTypeDropdown = new GUIControlDropdown(new Rectangle(x + 10, y + 60, 180, 30), "Animal Type", ScriptSim_Animal.GetTypes(), 0);

            SimTypeDropdown.ChangedDropDown += ChangedSimDropDown;
            CreatureTypeDropdown.ChangedDropDown += ChangedDropDown;
            AnimalTypeDropdown.ChangedDropDown += ChangedDropDown;

            // The scroll bar stays outside UIControls and is laid out, updated and drawn by this
            // panel itself.
            this.scrollBar = new GUIControlScrollBar(new Rectangle(x + EditorPanel.PANEL_WIDTH - 15, y, 15, MAX_PANEL_HEIGHT), 15);
            this.scrollBar.ChangedScrollPosition += ChangedScrollPosition;

            // RefreshFilteredList later rebuilds this list with the header and the current type
            // dropdown as well.
            UIControls.Add(AddSimButton);
            UIControls.Add(SimTypeDropdown);
        }

        /// <summary>
        /// Changing the sim type swaps which type dropdown sits in UIControls, so the controls are
        /// rebuilt rather than only moved.
        /// </summary>
        private void ChangedSimDropDown()
        {
            ChangeYStart();
            RefreshFilteredList();
        }

        public void ChangedDropDown()
        {
            ChangeYStart();
        }

        private void AddSim_Clicked(object sender)
        {
            // Adds to the full list, not the filtered one; the refresh then decides whether the
            // new sim gets a row.
            Sims.Add(GenerateSim());
            RefreshFilteredList();
        }

        private ScriptSimBase GenerateSim()
        {
            // Cases 0, 1 and 2 follow the dropdown's item order Animal, Creature, NPC.
            switch (SimTypeDropdown.Index)
            {
                case 0:
                    ScriptSim_Animal animal = new ScriptSim_Animal(CharacterManager.GetCharacter("Cat"));
                    // The cast relies on GetTypes listing the types in the enum's order.
                    animal.animalType = (AnimalType)AnimalTypeDropdown.Index;
                    animal.Name = "Animal" + animal.animalType.ToString();
                    return animal;
                case 1:
                    ScriptSim_Creature creature = new ScriptSim_Creature(CharacterManager.GetCharacter("Placeholder"));
                    creature.typeOfCreature = (CreatureType)CreatureTypeDropdown.Index;
                    creature.Name = "Creature" + creature.typeOfCreature.ToString();
                    return creature;
                case 2:
                    return new ScriptSim_NPC(CharacterManager.GetCharacter("Father"));
                default:
                    return new ScriptSim_Animal(CharacterManager.GetCharacter("Placeholder"));
            }
        }

        public void ChangeHeaderText(string name)
        {
            HeaderButton.SetName(name);
        }

        private void ChangedScrollPosition()
        {
            ChangedScrollPositionInternal();
        }

        /// <summary>
        /// Rows start at the fixed-control height plus the scroll offset. When contents exceed
        /// MAX_PANEL_HEIGHT, y is raised so the last row ends no higher than the bottom of the
        /// visible area: with fixed height 110 and contents 310, y cannot drop below 110 + 200 -
        /// 310 = 0. Returns the y just below the last row, relative to the header.
        /// </summary>
        private int ChangedScrollPositionInternal()
        {
            int y = GetFixedButtonHeight() + scrollBar.OffsetPixels;
            int panelLength = GetActualPanelContentsHeight();
            if (panelLength > MAX_PANEL_HEIGHT)
            {
                if (y + panelLength < (GetFixedButtonHeight() + MAX_PANEL_HEIGHT))
                    y = (GetFixedButtonHeight() + MAX_PANEL_HEIGHT) - panelLength;
                return UpdateControls(y);
            }
            else
            {
                return UpdateControls(y);
            }
        }

        private int GetActualPanelContentsHeight()
        {
            // A collapsed panel counts only its header.
            if (!IsExpanded)
                return HeaderButton.GetHeight();

            int total = GetFixedButtonHeight();
            int dynamicHeight = 0;
            
            // Adds the height of one row control per filtered sim.
            for (int i = 0; i < FilteredSims.Count; i++)
            {
                dynamicHeight += UIControls[simOffsetIdx + (i * 2)].GetHeight();
            }

            // Contents height is left uncapped here; the uncapped total is what the
            // scroll bar scrolls through.
            total += dynamicHeight;

            return total;
        }

        public override int GetPanelContentsHeight()
        {
            // Caps the reported height at the fixed controls plus the visible list: with fixed
            // height 110, contents of 400 report 310, while contents of 250 report 250.
            return Math.Min(GetActualPanelContentsHeight(), MAX_PANEL_HEIGHT + GetFixedButtonHeight());
        }

        private int GetFixedButtonHeight()
        {
            // Height reserved above the row list; rows start this far below the header's top.
            return HeaderButton.GetHeight() + AddSimButton.GetHeight() + CreatureTypeDropdown.GetHeight() + AnimalTypeDropdown.GetHeight();
        }

        internal override void ChangeYStart()
        {
            // Lays the rows out first; y comes back as the bottom of the row list, relative to the
            // header.
            int y = ChangedScrollPositionInternal();
            scissorRect.X = HeaderButton.Location.X;
            scissorRect.Y = HeaderButton.Location.Y + GetFixedButtonHeight();
            // Subtracting the fixed height leaves the height the rows occupy below the fixed
            // controls, which the clip area takes up to MAX_PANEL_HEIGHT.
            y -= scissorRect.Y - HeaderButton.Location.Y;
            scissorRect.Width = HeaderButton.Location.Width;
            scissorRect.Height = Math.Min(y, MAX_PANEL_HEIGHT);

            AddSimButton.UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + HeaderButton.GetHeight());
            SimTypeDropdown.UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Bottom + AddSimButton.GetHeight());
            // Both type dropdowns go to the same spot under the sim-type dropdown, since only one
            // of them is shown.
            AnimalTypeDropdown.UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Bottom + AddSimButton.GetHeight() + SimTypeDropdown.GetHeight());
            CreatureTypeDropdown.UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Bottom + AddSimButton.GetHeight() + SimTypeDropdown.GetHeight());
            scrollBar.UpdateLocation(HeaderButton.Location.X + EditorPanel.PANEL_WIDTH - 15, HeaderButton.Location.Y + GetFixedButtonHeight());
            scrollBar.Update(GetActualPanelContentsHeight() - MAX_PANEL_HEIGHT, MAX_PANEL_HEIGHT);
        }

        /// <summary>
        /// Places focus button i on the left and its remove button, N entries later in UIControls,
        /// 150 pixels to its right on the same row, relying on the order RefreshFilteredList added
        /// them in.
        /// </summary>
        private int UpdateControls(int yoffset)
        {
            int y = yoffset;
            for (int i = 0; i < this.FilteredSims.Count; i++)
            {
                UIControls[simOffsetIdx + i].UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + y);

                UIControls[simOffsetIdx + i + FilteredSims.Count].UpdateLocation(HeaderButton.Location.X + 160,
                                                                                    HeaderButton.Location.Y + y);

                y += UIControls[simOffsetIdx + i].GetHeight();
            }

            return y;
        }

        public override void Update(int startY)
        {
            base.Update(startY);

            // Rebuilds the rows whenever the count differs from the last one seen here, including
            // changes made through SimsInCurrentLevel.
            if (Sims != null && Sims.Count != simCount)
            {
                RefreshFilteredList();
                simCount = Sims.Count;
            }

            // The scroll bar only takes input while the panel is open and the mouse is over the
            // visible list.
            if (IsExpanded && scissorRect.Intersects(BaseGame.mouseInput.MousePosition))
                this.scrollBar.Update(GetActualPanelContentsHeight(), PanelAIConfig.MAX_PANEL_HEIGHT);
        }

        public override void Draw(BaseGame game)
        {
            // The header is drawn before the scissor rectangle is set, so it is never clipped.
            HeaderButton.Draw(game, null);
            game.SetupScissorRect(scissorRect);

            // Drawn inside the clip so rows scrolled outside the visible list are cut off.
            base.Draw(game);

            if (IsExpanded && scrollBar.panelHeight > 0)
                this.scrollBar.Draw(game);

            game.EndScissorRectAndReturnToNormal();

            // The fixed controls sit above the clip rectangle, so they are drawn after it ends;
            // the sim-type dropdown comes last so it paints over the type dropdown below it.
            if (IsExpanded)
            {
                AddSimButton.Draw(game, null);

                if (SimTypeDropdown.Index == (int)SimType.ANIMAL)
                    AnimalTypeDropdown.Draw(game, null);

                if (SimTypeDropdown.Index == (int)SimType.CREATURE)
                    CreatureTypeDropdown.Draw(game, null);

                SimTypeDropdown.Draw(game, null);
            }
        }

        public void SetSim(TopDownMap map)
        {
            SetSim(map.MapName);
        }

        /// <summary>
        /// Replaces the list even when the file is missing, leaving it empty.
        /// </summary>
        public void SetSim(string mapName)
        {
            Sims = new List<ScriptSimBase>();
            string simFileName = Path.Combine(OverviewMapSelector.MapPath, mapName + "_SIM.txt");
            if (File.Exists(simFileName))
            {
                using (StreamReader reader = new StreamReader(simFileName))
                {
                    string rawSim;
                    while ((rawSim = reader.ReadLine()) != null)
                    {
                        // Lines that CreateSim returns null for are dropped, so the next SaveAI
                        // does not write them back.
                        ScriptSimBase sim = ScriptSimBase.CreateSim(rawSim);
                        if (sim != null)
                        {
                            Sims.Add(sim);
                        }
                    }
                }
            }

            RefreshFilteredList();
        }

        public void RefreshFilteredList()
        {
            // UIControls is rebuilt from scratch, so row buttons from the previous call are no
            // longer in it.
            FilteredSims.Clear();
            for (int i = 0; i < Sims.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(NameFilter) || Sims[i].Name.Contains(NameFilter))
                {
                    FilteredSims.Add(Sims[i]);
                }
            }

            UIControls.Clear();
            UIControls.Add(HeaderButton);
            UIControls.Add(AddSimButton);
            UIControls.Add(SimTypeDropdown);
            if (SimTypeDropdown.Index == (int)SimType.ANIMAL)
            {
                UIControls.Add(AnimalTypeDropdown);
            }
            else if (SimTypeDropdown.Index == (int)SimType.CREATURE)
            {
                UIControls.Add(CreatureTypeDropdown);
            }

            simOffsetIdx = UIControls.Count;

            for (int i = 0; i < FilteredSims.Count; i++)
            {
                // These first rectangles stack rows 20 pixels apart under the header; ChangeYStart
                // at the end moves them to their scrolled place.
                GUIControlButton button = new GUIControlButton(new Rectangle(HeaderButton.Location.X + 10,
                                                                            HeaderButton.Location.Y + HeaderButton.Location.Height + (i * PanelAIConfig.CONTROL_OBJECT_HEIGHT),
                                                                            150,
                                                                            PanelAIConfig.CONTROL_OBJECT_HEIGHT), FilteredSims[i].Name, TextLocation.MiddleMiddle);
                button.AssociatedObject = FilteredSims[i];
                button.Clicked += FocusSimButton_Clicked;
                UIControls.Add(button);
            }

            for (int i = 0; i < FilteredSims.Count; i++)
            {
                GUIControlButton button = new GUIControlButton(GUIControlBase.REMOVE, new Rectangle(HeaderButton.Location.X + 160,
                                                                            HeaderButton.Location.Y + HeaderButton.Location.Height + (i * PanelAIConfig.CONTROL_OBJECT_HEIGHT),
                                                                            PanelAIConfig.CONTROL_OBJECT_HEIGHT, PanelAIConfig.CONTROL_OBJECT_HEIGHT), FilteredSims[i].Name);
                button.AssociatedObject = FilteredSims[i];
                button.Clicked += Button_RemoveClicked;
                UIControls.Add(button);
            }

            // The header shows the total count, not the filtered one.
            ChangeHeaderText("AI - " + Sims.Count + " sims");
            ChangeYStart();
        }

        private void Button_RemoveClicked(object sender)
        {
            GUIControlButton b = sender as GUIControlButton;
            // IsClickInPanel keeps a row scrolled outside the visible area, still in UIControls,
            // from acting on a click.
            if (b != null && IsClickInPanel())
            {
                ScriptSimBase sim = b.AssociatedObject as ScriptSimBase;

                if (sim != null)
                {
                    Sims.Remove(sim);

                    // Listeners receive the sim only after it has left Sims and the rows are
                    // rebuilt.
                    RefreshFilteredList();

                    if (Remove != null)
                        Remove.Invoke(sim);
                }
            }
        }

        private void FocusSimButton_Clicked(object sender)
        {
            GUIControlButton b = sender as GUIControlButton;
            if (b != null && IsClickInPanel() )
            {
                ScriptSimBase sim = b.AssociatedObject as ScriptSimBase;

                if (sim != null && GoTo != null)
                    GoTo.Invoke(sim);
            }
        }

        private bool IsClickInPanel()
        {
            // Tests only the vertical band from the clip top to MAX_PANEL_HEIGHT below it, both
            // edges excluded.
            return BaseGame.mouseInput.MousePosition.Y > scissorRect.Y &&
                BaseGame.mouseInput.MousePosition.Y < (scissorRect.Y + MAX_PANEL_HEIGHT);
        }

        internal void SaveAI(string mapName)
        {
            // Overwrites the map's _SIM.txt with one ToString line per sim, the format SetSim
            // reads back through CreateSim.
            using (StreamWriter writer = new StreamWriter(Path.Combine(OverviewMapSelector.MapPath, mapName + "_SIM.txt")))
            {
                foreach (ScriptSimBase sim in Sims)
                {
                    writer.WriteLine(sim.ToString());
                }
            }
        }

        /// <summary>
        /// Marks each sim green (HasRequirements) when every marker it needs is found on the map.
        /// </summary>
        internal void CheckSimRequirements()
        {
            Dictionary<PrefabObject, ScriptableGameObject> pool = GameStateGameModeEditor.currentMap.GetPotentialRequirementsAndPrefabs();
            // Reset first, then OR-ed per sim: three sims with one missing a marker leave it true.
            SimRequirementsFound = false;
            foreach (ScriptSimBase sim in Sims)
            {
                // A null value in the returned dictionary marks a required marker not found in the
                // pool.
                sim.HasRequirements = !sim.GetRequiredMarkers(pool).ContainsValue(null);
                SimRequirementsFound |= !sim.HasRequirements;
            }
        }

        /// <summary>
        /// Set by CheckSimRequirements when a sim on the map is missing a marker it needs.
        /// </summary>
        internal bool SimRequirementsFound;

        /// <summary>
        /// Every sim of the map being edited, filtered or not.
        /// </summary>
        internal List<ScriptSimBase> SimsInCurrentLevel
        {
            // Returns the live list, not a copy; count changes made through it are picked up by
            // Update.
            get { return Sims; }
        }

        internal void AdjustSimLocation(int xChange, int yChange)
        {
            // Shifts every sim, filtered out or not, by the same offset.
            foreach (ScriptSimBase sim in Sims)
            {
                sim.AdjustLocation(xChange, yChange);
            }
        }

        internal void DoubleAIScale()
        {
            foreach (ScriptSimBase sim in Sims)
            {
                // Scales positions about the origin: a sim at (15, 40) moves to (30, 80).
                sim.SetLocation(sim.moveComp.Location.X * 2, sim.moveComp.Location.Y * 2);
            }
        }
    }
}
