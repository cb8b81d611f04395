/*
 * Runs a full-screen settings overlay for starting a play-in-editor session. It lays out time,
 * animal, money, knowledge and partner controls plus a save list, updates and draws them, and
 * finishes on Escape or when a save is picked. Callers read the chosen values through the public
 * properties, most of which go through GetValueBasedOnInput, so holding Ctrl or Shift at the
 * moment of reading forces minimum/false or maximum/true without touching the controls. Picking a
 * save instead hands its name to the editor state to load a preview.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.Debug;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    class PlayInEditorSettings : EditorMode
    {
        /// <summary>
        /// Backs the Brass slider and is read through brassToStart.
        /// </summary>
        IntVariable brass = new IntVariable(0, 0, 10000, 10);
        GUIControlSlider moneySlider ;
        GUIControlCheckbox ownedShops ;
        GUIControlCheckbox hasSkills ;
        GUIControlCheckbox hasInsectCollection;
        GUIControlCheckbox hasAllItems;
        GUIControlCheckbox hasMaps;
        GUIControlCheckbox hasKnownInfo;
        GUIControlCheckbox hasKnownItemTraits;
        GUIControlCheckbox hasPartner;
        GUIControlCheckbox knowsNpcs;
        GUIControlCheckbox knowsDateplaces;
        GUIControlDropdown partnerDropdown;
        GUIControlCounter chickenCount;
        GUIControlCounter pigCount;
        GUIControlCounter sheepCount;
        GUIControlCounter dogCount;
        GUIControlCounter catCount;
        GUIControlCounter timeCount;
        GUIControlCounter dayCount;
        GUIControlCounter seasonCount;
        GUIControlSlider yearCount;
        GUIControlDropdown loadsaveOptions;
        /// <summary>
        /// Backs the Year slider; YearCount reads it directly, without the Ctrl/Shift override.
        /// </summary>
        IntVariable year = new IntVariable(1, 1, 1000, 1);

        /// <summary>
        /// Ctrl is checked first, so with both keys held the minimum wins.
        /// </summary>
        private int GetValueBasedOnInput(GUIControlCounter counter)
        {
            if (BaseGame.IsCtrlDown())
                return counter.MinValue;
            else if (BaseGame.IsShiftDown())
                return counter.MaxValue;
            return counter.CounterValue;
        }
        private int GetValueBasedOnInput(IntVariable variable)
        {
            if (BaseGame.IsCtrlDown())
                return variable.MinValue;
            else if (BaseGame.IsShiftDown())
                return variable.MaxValue;
            return variable.Value;
        }

        /// <summary>
        /// Checkbox version: Ctrl reads false, Shift reads true, and otherwise the box's own state
        /// is used.
        /// </summary>
        private bool GetValueBasedOnInput(GUIControlCheckbox checkbox)
        {
            if (BaseGame.IsCtrlDown())
                return false;
            else if (BaseGame.IsShiftDown())
                return true;
            return checkbox.Checked;
        }

        public int ChickenCount => GetValueBasedOnInput(chickenCount);
        public int DogCount => GetValueBasedOnInput(dogCount);
        public int CatCount => GetValueBasedOnInput(catCount);
        public int PigCount => GetValueBasedOnInput(pigCount);
        public int SheepCount => GetValueBasedOnInput(sheepCount);
        /// <summary>
        /// Time, day, season and year ignore the modifier keys and return what the controls show.
        /// </summary>
        public int TimeCount => timeCount.CounterValue;
        public int DayCount => dayCount.CounterValue;
        public int SeasonCount => seasonCount.CounterValue;
        public int YearCount => year.Value;
        public int brassToStart => GetValueBasedOnInput(brass);
        public bool ownShops => GetValueBasedOnInput(ownedShops);
        public bool HasSkills => GetValueBasedOnInput(hasSkills);
        public bool HasItemTraits => GetValueBasedOnInput(hasKnownItemTraits);
        public bool HasPartner => GetValueBasedOnInput(hasPartner);
        public bool KnowsDatePlaces => GetValueBasedOnInput(knowsDateplaces);
        public bool HasInsects => GetValueBasedOnInput(hasInsectCollection);
        public bool HasAllItems => GetValueBasedOnInput(hasAllItems);
        public bool HasMaps => GetValueBasedOnInput(hasMaps);
        public bool HasKnownInfo => GetValueBasedOnInput(hasKnownInfo);
        public bool KnowsNPCs => GetValueBasedOnInput(knowsNpcs);
        /// <summary>
        /// These two have no control; they are true only while Shift is held at the moment they are
        /// read.
        /// </summary>
        public bool KnowsGoddessStatues => BaseGame.IsShiftDown() ? true : false;
        public bool HasSeenWottyzits => BaseGame.IsShiftDown() ? true : false;
        /// <summary>
        /// -1 means no partner has been picked; ChangedPartner replaces it with a character ID.
        /// </summary>
        private int fixedPartner = -1;

        public int PartnerID
        {
            get
            {
                // With no pick made, each read chooses a random option, moves the dropdown to it
                // and returns its ID, so two reads can give different partners. Once a partner is
                // picked, the same ID is returned every time.
                if (fixedPartner == -1)
                {
                    partnerDropdown.SetCurrentOption(BaseGame.randgenerator.Next(partnerDropdown.OptionCount));
                    return SimManager.GetCharacterID(partnerDropdown.CurrentOption);
                }
                return fixedPartner;
            }
        }

        private List<GUIControlBase> controls = new List<GUIControlBase>();
        public PlayInEditorSettings()
        {
            // Every control starts at a placeholder rectangle; the loop at the end of the
            // constructor sets each one's Y.
            moneySlider = new GUIControlSlider(new Rectangle(100, 380, 800, 20), 25, "Brass", brass, false);

            ownedShops = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Shops owned", false, false);
            hasSkills = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Has Skills", false, false);
            hasInsectCollection = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Has Insect Collection", false, false);
            knowsDateplaces = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Knows Date Places", false, false);
            hasAllItems = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Has all items", false, false);
            hasMaps = new GUIControlCheckbox(new Rectangle(100, 380, 380, 25), "Has maps", false, false);
            hasKnownInfo = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Has knowninfo", false, false);
            hasKnownItemTraits = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Knows all item traits", false, false);

            chickenCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Chicken Count", 0, 0, 3);
            pigCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Pig Count", 1, 1, 3);
            sheepCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Sheep Count", 0, 1, 3);
            dogCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Dog Count", 0, 0, 2);
            catCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Cat Count", 0, 0, 4);

            hasPartner = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Has Partner", false, false);
            knowsNpcs = new GUIControlCheckbox(new Rectangle(100, 380, 200, 25), "Knows NPCs", false, false);
            partnerDropdown = new GUIControlDropdown(new Rectangle(100, 380, 200, 25), "Partner", GetPartnerChoices(), 0);
            // Plain assignment, so this replaces any earlier ChangedIndex handler rather than
            // adding one.
            partnerDropdown.ChangedIndex = ChangedPartner;


            timeCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Time", 12, 0, 23);
            dayCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Day", 1, 1, 14);
            seasonCount = new GUIControlCounter(new Rectangle(100, 380, 200, 25), "Season", 2, 1, 4);
            yearCount = new GUIControlSlider(new Rectangle(100, 100, 800, 20), 25, "Year", year, false);

            loadsaveOptions = new GUIControlDropdown(new Rectangle(BaseGame.GameWindowWidth - 300, 10, 300, 40), "Saves", GameStateMenu.GetSaveList(true));
            loadsaveOptions.ChangedIndex = LoadPreviewSave;

            // List order sets the vertical order on screen as well as the update and draw order.
            controls.Add(timeCount);
            controls.Add(dayCount);
            controls.Add(seasonCount);
            controls.Add(yearCount);
            controls.Add(chickenCount);
            controls.Add(pigCount);
            controls.Add(sheepCount);
            controls.Add(dogCount);
            controls.Add(catCount);
            controls.Add(moneySlider);
            controls.Add(ownedShops);
            controls.Add(hasSkills);
            controls.Add(hasInsectCollection);
            controls.Add(hasAllItems);
            controls.Add(hasMaps);
            controls.Add(hasKnownInfo);
            controls.Add(hasKnownItemTraits);
            controls.Add(knowsDateplaces);
            controls.Add(hasPartner);
            controls.Add(partnerDropdown);
            controls.Add(knowsNpcs);
            controls.Add(loadsaveOptions);

            // Keeps each X and puts control i at Y = 100 + 40i: timeCount at 100, moneySlider
            // (index 9) at 460, knowsNpcs (index 20) at 900.
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].UpdateLocation(controls[i].Location.X, 100 + (40 * i));
            }
            // The save dropdown, last in the list, is then moved out of that column to the top
            // right.
            loadsaveOptions.UpdateLocation(BaseGame.GameWindowWidth - 350, 100);
        }

        private void LoadPreviewSave(int obj)
        {
            // The preview load starts only when the editor game mode is the current state, but the
            // overlay closes either way.
            if(Program.ActiveGame.currentGameState is GameStateGameModeEditor)
            {
                var gamestate = Program.ActiveGame.currentGameState as GameStateGameModeEditor;
                gamestate.StartPreviewLoadSave(loadsaveOptions.CurrentOption);
            }
            Finished = true;
        }

        private void ChangedPartner(int obj)
        {
            // Maps the chosen name back to a character ID, which PartnerID then returns instead of
            // a random choice.
            fixedPartner = SimManager.GetCharacterID(partnerDropdown.CurrentOption);
        }

        private string[] GetPartnerChoices()
        {
            var output = new List<string>();
            // Loads the hidden character list on first use so the filter below has something to
            // check against.
            if (UI_NPCOverview.SpecialSecretCharacter == null)
                UI_NPCOverview.RefreshHiddenCharacters();
            for (int i = 0; i < SimManager.PermanentSims.Count; i++)
            {
                if (!UI_NPCOverview.SpecialSecretCharacter.Contains(SimManager.PermanentSims[i].UniqueID))
                {
                    var SSim = SimManager.PermanentSims[i] as ScriptSim_NPC;
                    // The is test after as doubles as a null check: sims that are not
                    // ScriptSim_NPC are skipped, and the rest must also be eligible to marry.
                    if (SSim is ScriptSim_NPC && SSim.IsEligibleToMarry())
                    {
                        // Only names are stored; ChangedPartner and PartnerID turn them back into
                        // IDs with SimManager.GetCharacterID.
                        output.Add(SimManager.PermanentSims[i].Name);
                    }
                }
            }
            return output.ToArray();
        }

        public override void Update()
        {
            if (BaseGame.WasKeyPressed_Old(Keys.Escape)) Finished = true;
            for (int i = 0; i < controls.Count; i++)
            {
                controls[i].Update();
            }
        }

        internal override void DrawOverlay(BaseGame game)
        {
            var tileBox = new UI_TileBox(new Rectangle(50, 50, BaseGame.GameWindowWidth - 100, BaseGame.GameWindowHeight - 100), GameStatePlayGame.LightGreenTileBoxSource);
            tileBox.Draw(game);
            // Drawn from last to first, so earlier controls paint over later ones, such as the
            // partner dropdown over Knows NPCs below it.
            for (int i = controls.Count - 1; i >= 0; i--)
            {
                controls[i].Draw(game, TextStyleEnum.NormalDropShadow);
            }

        }

        internal void UpdateSaves()
        {
            // The constructor reads the save list only once, so this lets a caller refresh the
            // options after saves change.
            loadsaveOptions.SetChoices(GameStateMenu.GetSaveList(true));
        }
    }
}
