/*
 * Two editor side panels are defined here. PanelMisc keeps static switches that decide what area
 * selection takes, plus the shop specialisation used for previews, all set through its checkbox
 * and dropdown handlers. Its counters and buttons pass a position offset or a reload request to
 * GameStateGameModeEditor. It also draws a minimap and some statistics below its controls.
 * PanelSelectedAI rebuilds its control list whenever a sim is selected and writes edits back to
 * that sim. It lays its controls out again either at once or on the next Update after a dropdown
 * raises ChangedDropDown.
 */
using System;
using System.Linq;
using MonoProtoFramework;
using Microsoft.Xna.Framework;
using MonoProtoFramework.GUI;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor
{
    /// <summary>
    /// Panel of general editor settings and map tools, with a minimap drawn beneath its controls.
    /// </summary>
    public class PanelMisc : PanelBase
    {
        /// <summary>
        /// Every control is created at the panel origin and gets its real place from ChangeYStart.
        /// </summary>
        GUIControlButton AdjustPositionButton;
        GUIControlButton ReturnToSavedVersionButton;
        GUIControlCounter XAdjustCounter, YAdjustCounter;
        GUIControlCheckbox SelectGameObjectsCheckbox, SelectTilesCheckbox;
        GUIControlDropdown ShopSpecialisationDropdown;

        /// <summary>
        /// These flags are static, so they are shared by all panels and read through the static
        /// accessors below. The checkbox handlers in the constructor are what write them.
        /// </summary>
        private static bool selectsGameObjects = true;
        private static bool selectsTiles = false;

        /// <summary>
        /// The specialisation shop signs are previewed with in the editor.
        /// </summary>
        public static ShopSpecialisation EditorShopSpecialisation = ShopSpecialisation.None;

        /// <summary>
        /// Whether area selection, copy and paste take the game objects in the area.
        /// </summary>
        public static bool SelectsGameObjects()
        {
            return selectsGameObjects;
        }

        /// <summary>
        /// Whether area selection, copy and paste take the tiles in the area.
        /// </summary>
        public static bool SelectsTiles()
        {
            return selectsTiles;
        }

        /// <summary>
        /// Prefab ID of the object under the mouse in game-object mode.
        /// </summary>
        public static int MouseOverToSelectPrefab = -1;

        public Minimap map;
        /// <summary>
        /// These totals are only shown in Draw; nothing in this class changes them.
        /// </summary>
        public int PlaceholderTilesTotal = 0;
        public int ResizedObjects = 0;

        /// <summary>
        /// The header text is always "Misc", whatever Name is passed in.
        /// </summary>
        public PanelMisc(int x, int y, string Name)
            : base(x, y, "Misc")
        {
            AdjustPositionButton = new GUIControlButton(new Rectangle(x + 10, y, 100, 30), "Adjust Position", TextLocation.MiddleMiddle);
            AdjustPositionButton.Clicked += AdjustPositionButton_Clicked;
            ReturnToSavedVersionButton = new GUIControlButton(new Rectangle(x + 10, y, 100, 30), "Load Saved Map", TextLocation.MiddleMiddle);
            ReturnToSavedVersionButton.Clicked += ReturnToSavedVersionButton_Clicked;

            // The counters start at 0 and stay within -200 to 200, and their values form the
            // offset used by AdjustPositionButton_Clicked.
            XAdjustCounter = new GUIControlCounter(new Rectangle(x + 10, y, 180, 30), "X Adjust", 0, -200, 200);
            YAdjustCounter = new GUIControlCounter(new Rectangle(x + 10, y, 180, 30), "Y Adjust", 0, -200, 200);

            UIControls.Add(AdjustPositionButton);
            UIControls.Add(XAdjustCounter);
            UIControls.Add(YAdjustCounter);
            UIControls.Add(ReturnToSavedVersionButton);

            // Each checkbox starts from the current static flag, so a new panel shows the choice
            // made in an earlier one.
            SelectGameObjectsCheckbox = new GUIControlCheckbox(new Rectangle(x + 10, y, 180, 25), "Select Objects", selectsGameObjects, false);
            SelectGameObjectsCheckbox.CheckedChanged += value => selectsGameObjects = value;
            SelectTilesCheckbox = new GUIControlCheckbox(new Rectangle(x + 10, y, 180, 25), "Select Tiles", selectsTiles, false);
            SelectTilesCheckbox.CheckedChanged += value => selectsTiles = value;
            // The options are the enum names in declaration order, and the handler casts the
            // chosen index straight back to the enum. This only matches while ShopSpecialisation
            // keeps default values counting up from zero.
            ShopSpecialisationDropdown = new GUIControlDropdown(new Rectangle(x + 10, y, 180, 30), "Shop Specialisation", Enum.GetNames(typeof(ShopSpecialisation)));
            ShopSpecialisationDropdown.ChangedIndex += i => EditorShopSpecialisation = (ShopSpecialisation)i;
            UIControls.Add(SelectGameObjectsCheckbox);
            UIControls.Add(SelectTilesCheckbox);
            UIControls.Add(ShopSpecialisationDropdown);

            map = new Minimap();
            // The panel starts collapsed.
            IsExpanded = false;
        }

        void ReturnToSavedVersionButton_Clicked(object sender)
        {
            GameStateGameModeEditor.ReloadMap();
        }

        void AdjustPositionButton_Clicked(object sender)
        {
            // The counter values are the offset, for example X 5 and Y -3. The third argument is
            // the current map's own width and height, so the size passed on is the size the map
            // already has.
            GameStateGameModeEditor.AdjustMapPosition(XAdjustCounter.CounterValue, YAdjustCounter.CounterValue, new Point(GameStateGameModeEditor.currentMap.MapWidth, GameStateGameModeEditor.currentMap.MapHeight));
        }

        public override void Draw(BaseGame game)
        {
            base.Draw(game);

            // The minimap and text are anchored to AdjustPositionButton, which ChangeYStart places
            // last. This puts them at the bottom of the control stack.
            map.Draw(game, AdjustPositionButton.Location.X + 5, AdjustPositionButton.Location.Bottom + 5);
            game.DrawSmallString("Placeholder Tiles Total " + PlaceholderTilesTotal.ToString() + "  Resized Objects " + ResizedObjects, new Vector2((float)AdjustPositionButton.Location.X + 5, (float)AdjustPositionButton.Location.Y), Color.White);
            // A non-empty undo stack is shown with its count in white, and an empty one is shown
            // in red.
            if (GameStateGameModeEditor.undoManager.UndoCount > 0)
                game.DrawSmallString("Undo stack is " + GameStateGameModeEditor.undoManager.UndoCount.ToString(), new Vector2((float)AdjustPositionButton.Location.X + 5, (float)AdjustPositionButton.Location.Y - 25), Color.White);
            else
                game.DrawSmallString("Nothing to undo", new Vector2((float)AdjustPositionButton.Location.X + 5, (float)AdjustPositionButton.Location.Y - 25), Color.Red);
        }

        public override void Update(int startY)
        {
            base.Update(startY);

            // Update uses the same anchor as Draw, so the minimap's input area lines up with where
            // it is drawn.
            map.Update(AdjustPositionButton.Location.X + 5, AdjustPositionButton.Location.Bottom + 5);
        }

        public override int GetPanelContentsHeight()
        {
            // The extra 205 pixels make room for the minimap and text drawn under the controls.
            return base.GetPanelContentsHeight() + 205;
        }

        internal override void ChangeYStart()
        {
            // Each control is placed at the bottom of the one before it, so this order is the
            // top-to-bottom order on screen. Moving one line moves every control after it.
            SelectGameObjectsCheckbox.UpdateLocation(HeaderButton.Location.X, HeaderButton.Location.Bottom);
            SelectTilesCheckbox.UpdateLocation(HeaderButton.Location.X, SelectGameObjectsCheckbox.Location.Bottom);
            ShopSpecialisationDropdown.UpdateLocation(HeaderButton.Location.X, SelectTilesCheckbox.Location.Bottom);
            XAdjustCounter.UpdateLocation(HeaderButton.Location.X, ShopSpecialisationDropdown.Location.Bottom);
            YAdjustCounter.UpdateLocation(HeaderButton.Location.X, XAdjustCounter.Location.Bottom);
            ReturnToSavedVersionButton.UpdateLocation(HeaderButton.Location.X, YAdjustCounter.Location.Bottom);
            AdjustPositionButton.UpdateLocation(HeaderButton.Location.X, ReturnToSavedVersionButton.Location.Bottom);
        }
    }

    /// <summary>
    /// Panel that edits the name, type and script of the sim currently selected in the editor.
    /// </summary>
    public class PanelSelectedAI : PanelBase
    {
        ScriptSimBase simObject;
        public ScriptSimBase SelectedSim { get { return simObject; } }

        public GUIControlTextBox NameTextBox;
        GUIControlDropdown AnimalTypeDropdown, CreatureTypeDropdown, ScriptedDropdown;
        public GUIControlButton SetAILocationButton;

        /// <summary>
        /// When this is set, layout waits until the next Update instead of running inside a
        /// dropdown event.
        /// </summary>
        bool bufferchangeystart = false;

        public PanelSelectedAI(int x, int y)
            : base(x, y, "Selected AI")
        {
            AnimalTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 30), "Animal", ScriptSim_Animal.GetTypes());
            AnimalTypeDropdown.ChangedIndex += i => ChangedAnimalType();
            AnimalTypeDropdown.ChangedDropDown += ChangedDropDown;

            CreatureTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 30), "Creature", ScriptSim_Creature.GetTypes());
            CreatureTypeDropdown.ChangedIndex += i => ChangedCreatureType();
            CreatureTypeDropdown.ChangedDropDown += ChangedDropDown;

            ScriptedDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 30), "Scripting", new string[] { "None", "Scripted", "ScriptedTrader" });
            ScriptedDropdown.ChangedIndex += i => ChangedScripted();
            ScriptedDropdown.ChangedDropDown += ChangedDropDown;

            NameTextBox = new GUIControlTextBox(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 30), "");
            NameTextBox.NameChanged += Name_Changed;

            SetAILocationButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 30), "Set AI Location", TextLocation.MiddleMiddle);

            // A null sim leaves only the header button showing.
            SetSelectedSim(null);
        }

        void ChangedScripted()
        {
            // The option text is stored as it stands, so choosing "None" writes the string "None"
            // into Script.
            if (simObject != null)
                simObject.Script = ScriptedDropdown.CurrentOption;
        }

        void Name_Changed(string newname)
        {
            if (simObject != null)
            {
                simObject.Name = newname;
                // The AI list is refreshed so that its filtering and display pick up the new name.
                GameStateGameModeEditor.editingPanel.AIPanel.RefreshFilteredList();
            }
        }

        void ChangedCreatureType()
        {
            if (simObject != null)
            {
                // The dropdown index is cast to the enum, and it only applies when the selected
                // sim is a creature.
                if (simObject is ScriptSim_Creature)
                    ((ScriptSim_Creature)simObject).typeOfCreature = (CreatureType)CreatureTypeDropdown.Index;
            }
        }

        public void ChangedDropDown()
        {
            // This only raises the flag, and Update does the layout on its next call.
            bufferchangeystart = true;
        }

        public void ChangedAnimalType()
        {
            if (simObject != null)
            {
                if (simObject is ScriptSim_Animal)
                    ((ScriptSim_Animal)simObject).animalType = (AnimalType)AnimalTypeDropdown.Index;
            }
        }

        public override void Update(int startY)
        {
            base.Update(startY);

            if (bufferchangeystart)
            {
                ChangeYStart();
                bufferchangeystart = false;
            }
        }

        /// <summary>
        /// Clearing the list and adding the header back first keeps the header at index 0, which
        /// ChangeYStart relies on. Null leaves just the header.
        /// </summary>
        public void SetSelectedSim(ScriptSimBase gameObj)
        {
            UIControls.Clear();
            UIControls.Add(HeaderButton);
            simObject = gameObj;

            if (gameObj != null)
            {
                if (!UIControls.Contains(AnimalTypeDropdown))
                {
                    // The text box, dropdowns and button are reused between selections and are
                    // only filled with the new sim's values.
                    NameTextBox.SetName(gameObj.Name);
                    UIControls.Add(NameTextBox);

                    if (gameObj is ScriptSim_Animal)
                    {
                        ScriptSim_Animal animal = (ScriptSim_Animal)gameObj;
                        UIControls.Add(AnimalTypeDropdown);
                        AnimalTypeDropdown.SetCurrentOption(animal.animalType.ToString());
                    }

                    if (gameObj is ScriptSim_Creature)
                    {
                        ScriptSim_Creature creature = (ScriptSim_Creature)gameObj;
                        UIControls.Add(CreatureTypeDropdown);
                        CreatureTypeDropdown.SetCurrentOption(creature.typeOfCreature.ToString());
                    }

                    // A null or empty script is shown as "None".
                    if (!String.IsNullOrEmpty(gameObj.Script))
                        ScriptedDropdown.SetCurrentOption(gameObj.Script);
                    else
                        ScriptedDropdown.SetCurrentOption("None");

                    UIControls.Add(ScriptedDropdown);
                    UIControls.Add(SetAILocationButton);
                    // Layout runs at once here, because the set of controls has just changed.
                    ChangeYStart();
                }
            }
        }

        internal override void ChangeYStart()
        {
            // The controls after the header are stacked under it at X+10. For example, with a
            // 30-pixel header and a 30-pixel name box, the name box goes to Y+30 and the next
            // control to Y+60.
            int totalheight = HeaderButton.Location.Height;
            for (int i = 1; i < UIControls.Count; i++)
            {
                UIControls[i].UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + totalheight);
                totalheight += UIControls[i].GetHeight();
            }
        }
    }
}
