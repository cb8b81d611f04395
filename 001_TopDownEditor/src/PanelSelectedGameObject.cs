/*
 * An editor side panel that shows and edits the properties of the single game object currently
 * selected on the map. SetSelectedPrefab resolves a placed map instance to the object registered
 * under its PrefabID. SetSelectedGameObject then rebuilds the UIControls list with only the
 * controls that fit that object's runtime type, loads the object's values into them and lays them
 * out through ChangeYStart. Most change handlers write straight back into prefabGameObject, the
 * state they all share, and do nothing when no object or an object of another type is selected.
 * Choosing a sprite is a round trip: a click opens the sprite list editor and subscribes
 * HandleReturnFromSpriteEditor, which applies the returned index and then clears the callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    /// <summary>
    /// Holds two views of the selection. SelectedPrefab is the placed instance on the map.
    /// prefabGameObject is the object looked up under that instance's PrefabID, and it is the one
    /// the controls edit. Draw reports how many uses that PrefabID has in the current map.
    /// </summary>
    public class PanelSelectedGameObject : PanelBase
    {
        /// <summary>
        /// Height of buttons, text boxes and counters. Dropdowns are built 25 high and the sprite
        /// buttons start at 64 by 64.
        /// </summary>
        static int CONTROL_HEIGHT = 20;
        /// <summary>
        /// Vertical space that ChangeYStart leaves after each stacked control.
        /// GetPanelContentsHeight adds the same amount per control, so the panel's reported height
        /// matches the layout.
        /// </summary>
        static int CONTROL_GAP = 3;
        /// <summary>
        /// The object being edited, or null when nothing is selected. Most handlers check it before
        /// touching it.
        /// </summary>
        ScriptableGameObject prefabGameObject;
        /// <summary>
        /// Read-only access for other editor code. It can be non-null while SelectedPrefab is null,
        /// when a caller selects an object through SetSelectedGameObject directly.
        /// </summary>
        public ScriptableGameObject SelectedPrefabGameObjectNoLocation { get { return prefabGameObject; } }
        /// <summary>
        /// Set by SetSelectedPrefab. When it is non-null, SetSelectedGameObject adds the Change
        /// Prefab and collision buttons, and Draw prints the instance's use count.
        /// </summary>
        public PrefabObject SelectedPrefab { get; set; }
        public string LootTableName = "";
        /// <summary>
        /// Every control is built once in the constructor and reused. Selecting an object only
        /// decides which controls sit in UIControls and what values they show.
        /// </summary>
        GUIControlTextBox NameTextBox;
        GUIControlTextBox DisplayTextBox;
        GUIControlDropdown LevelNameDropdown;
        GUIControlDropdown MarkerNameDropdown;
        GUIControlDropdown InteractableTypeDropdown;
        GUIControlDropdown MarkerTypeDropdown;
        GUIControlButton SpriteChoiceButton;
        GUIControlButton SecondSpriteChoiceButton;
        GUIControlButton GoToLevelButton;
        GUIControlButton DeleteButton;
        GUIControlButton ChangePrefabButton;
        GUIControlCheckbox ExpandedSpriteChoiceCheckbox;
        GUIControlCheckbox UseSpriteAlphaCheckbox;
        GUIControlCheckbox IsFlowerCheckbox;

        /// <summary>
        /// Tree-shake settings, shown only for interactables of type TreeShake. BookIDCounter is
        /// shown for books, and StandinPickupIDCounter for simple pickups.
        /// </summary>
        GUIControlCounter LootTableCounter;
        GUIControlCounter HoursRefreshCounter;
        GUIControlCounter InitialRefreshCounter;
        GUIControlCounter RefreshProbabilityCounter;
        GUIControlCounter BookIDCounter;
        GUIControlCounter StandinPickupIDCounter;

        /// <summary>
        /// Growing counters are listed for FarmableArea and AutoGrower interactables. The spawn
        /// preset counter is listed for Pond and BeeHive.
        /// </summary>
        GUIControlCounter GrowingPresetCounter;
        GUIControlCounter GrowingStageCounter;
        GUIControlCounter SpawnPresetCounter;

        /// <summary>
        /// LayerCounter's value is cast straight to DrawLayer. ComboSpriteCounter picks a combo
        /// sprite index and is shown only for ComboSpriteGameObject selections.
        /// </summary>
        GUIControlCounter LayerCounter;
        GUIControlCounter ComboSpriteCounter;

        /// <summary>
        /// Frame count and animation speed, shown only for PlaceableAnimatedObject.
        /// </summary>
        GUIControlCounter FrameCounter;
        GUIControlCounter AnimSpeedCounter;

        /// <summary>
        /// Only shown for a prefab selection. Add appears when the object has no collision
        /// component; Edit and Remove appear when it has one.
        /// </summary>
        GUIControlButton addCollisionButton;
        GUIControlButton editCollisionButton;
        GUIControlButton editTreeShakeButton;
        GUIControlButton removeCollisionButton;

        /// <summary>
        /// Labelled Reset Size. It is listed for level exits and placeable objects, and its handler
        /// either resizes the instance or repositions an exit's start point.
        /// </summary>
        GUIControlButton resetToDefaultButton;
        /// <summary>
        /// Invoked by the Go to level button when assigned. If it is null, the button does nothing.
        /// </summary>
        public Action GoToLevel;
        /// <summary>
        /// Told whenever an object is selected into the panel.
        /// </summary>
        public Action SelectedGameObject;
        /// <summary>
        /// Set while the panel edits a member of a grouping, which the grouping editor removes
        /// itself, so the panel shows no Delete button.
        /// </summary>
        public bool InGroupEditing;
        /// <summary>
        /// Creates every control at position zero and wires its event; ChangeYStart places them
        /// later. The constructor ends by selecting nothing, so the panel starts with just its
        /// header.
        /// </summary>
        public PanelSelectedGameObject(int x, int y) : base(x, y, "Selected Object")
        {
            // Seeded with the current overview's level list. SetSelectedGameObject reloads the
            // list each time an exit or interior is selected, so levels added later also appear.
            LevelNameDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "Level Name", GameStateGameModeEditor.currentOverview.GetListOfLevels(), 0);
            LevelNameDropdown.ChangedIndex += i => ChangedLevelName();
            // Opening or closing a dropdown changes its height, so the panel lays out its controls
            // again.
            LevelNameDropdown.ChangedDropDown += ChangedDropDown;

            // Its choices are replaced in ChangedLevelName with the markers of the destination
            // level once one is picked.
            MarkerNameDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "Marker Name", GameStateGameModeEditor.currentOverview.GetMarkersForLevel(""), 0);
            MarkerNameDropdown.ChangedIndex += i => ChangedMarkerName();
            MarkerNameDropdown.ChangedDropDown += ChangedDropDown;

            // The panel shows the current choice by matching type.ToString() in
            // SetSelectedGameObject and writes back through the numeric Index in SetType. The
            // order of this list must therefore agree with what SetType expects for each index.
            InteractableTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "Type", InteractableObject.GetTypes(), 0);
            InteractableTypeDropdown.ChangedIndex += i => ChangedInteractableType();
            InteractableTypeDropdown.ChangedDropDown += ChangedDropDown;

            // Works like the interactable type list: the choice is shown by
            // typeOfMarker.ToString() and written back by Index through SetType.
            MarkerTypeDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "Type", ScriptObject_LevelMarker.GetTypes(), 0);
            MarkerTypeDropdown.ChangedIndex += i => ChangedMarkerType();
            MarkerTypeDropdown.ChangedDropDown += ChangedDropDown;

            // Listed only when the panel is not editing a grouping member; see InGroupEditing.
            DeleteButton = new GUIControlButton(new Rectangle(0, 0, 64, CONTROL_HEIGHT), "Delete", TextLocation.MiddleMiddle);
            DeleteButton.Clicked += DeleteButton_Clicked;

            ChangePrefabButton = new GUIControlButton(new Rectangle(0, 0, 92, CONTROL_HEIGHT), "Change Prefab", TextLocation.MiddleMiddle);
            ChangePrefabButton.Clicked += ChangePrefabButton_Clicked;
            ExpandedSpriteChoiceCheckbox = new GUIControlCheckbox(new Rectangle(0, 0, 140, CONTROL_HEIGHT), "Generated", true, false);
            ExpandedSpriteChoiceCheckbox.EnabledChanged += ExpandedSpriteChoice_EnabledChanged;
            UseSpriteAlphaCheckbox = new GUIControlCheckbox(new Rectangle(0, 0, 140, CONTROL_HEIGHT), "Alpha sprite", true, false);
            UseSpriteAlphaCheckbox.EnabledChanged += UseSpriteAlpha_EnabledChanged;
            IsFlowerCheckbox = new GUIControlCheckbox(new Rectangle(0, 0, 140, CONTROL_HEIGHT), "Flower", true, false);
            IsFlowerCheckbox.EnabledChanged += IsFlower_EnabledChanged;

            //collision
            addCollisionButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Add Collision", TextLocation.MiddleMiddle);
            addCollisionButton.Clicked += AddCollisionButton_Clicked;
            editCollisionButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Edit Collision", TextLocation.MiddleMiddle);
            editCollisionButton.Clicked += EditCollisionButton_Clicked;
            editTreeShakeButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Edit Tree Shake", TextLocation.MiddleMiddle);
            editTreeShakeButton.Clicked += EditTreeShakeButton_Clicked;
            removeCollisionButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Remove Collision", TextLocation.MiddleMiddle);
            removeCollisionButton.Clicked += RemoveCollisionButton_Clicked;

            // Both sprite buttons start at 64 by 64. They are resized to the chosen sprite's
            // source rectangle whenever a sprite is shown or picked.
            SpriteChoiceButton = new GUIControlButton(0, new Rectangle(0, 0, 64, 64), "Choose Sprite");
            SpriteChoiceButton.Clicked += SpriteChoice_Clicked;
            SecondSpriteChoiceButton = new GUIControlButton(0, new Rectangle(0, 0, 64, 64), "Choose Sprite");
            SecondSpriteChoiceButton.Clicked += SecondSpriteChoice_Clicked;

            GoToLevelButton = new GUIControlButton(new Rectangle(0, 0, 64, CONTROL_HEIGHT), "Go to level", TextLocation.MiddleMiddle);
            GoToLevelButton.Clicked += GoToLevelButton_Clicked;

            // NameChanged passes the new text, which Name_Changed copies onto the selected object.
            NameTextBox = new GUIControlTextBox(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "");
            NameTextBox.NameChanged += Name_Changed;

            // Edits a sign's Message. It is only listed when the selected interactable is a sign.
            DisplayTextBox = new GUIControlTextBox(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "");
            DisplayTextBox.NameChanged += DisplayText_Changed;

            // UpdateMinMaxLootTableValues sets this counter's bounds again on every selection from
            // the live number of loot tables.
            LootTableCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Loot Table", 0, 0, 100);
            LootTableCounter.ChangedIndex += LootTableCounter_Changed;
            // Clicking the counter's text opens the loot table editor instead of stepping the
            // value.
            LootTableCounter.ClickedTextArea += LootTableCounter_ClickedText;

            FrameCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "No of Frames", 0, 0, 100);
            FrameCounter.ChangedIndex += FrameCounter_Changed;
            // Unlike the other counters, the speed counter is constructed with 10;
            // SetSelectedGameObject overwrites it with the object's own speed.
            AnimSpeedCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Speed", 10, 0, 100);
            AnimSpeedCounter.ChangedIndex += AnimSpeedCounter_Changed;

            HoursRefreshCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Hours Refresh", 0, 0, 100);
            HoursRefreshCounter.ChangedIndex += HoursRefreshCounter_Changed;
            InitialRefreshCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Init Refresh", 0, 0, 100);
            InitialRefreshCounter.ChangedIndex += InitialRefreshCounter_Changed;

            RefreshProbabilityCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Refresh Probability", 0, 0, 100);
            RefreshProbabilityCounter.ChangedIndex += RefreshProbabilityCounter_Changed;

            BookIDCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Book ID", 0, 0, 100);
            BookIDCounter.ChangedIndex += BookID_Changed;

            StandinPickupIDCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Pickup ID", 0, 0, 100);
            StandinPickupIDCounter.ChangedIndex += PickupID_Changed;

            // UpdateMinMaxLootTableValues changes only this counter's maximum, not its minimum, so
            // the lower bound given here stays in force.
            GrowingPresetCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Growing Preset", 0, -1, 2);
            GrowingPresetCounter.ChangedIndex += GrowingPreset_Changed;

            GrowingStageCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Growing Stage", 0, 0, 5);
            GrowingStageCounter.ChangedIndex += GrowingStage_Changed;

            SpawnPresetCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Spawn Preset", 0, 0, 2);
            SpawnPresetCounter.ChangedIndex += SpawnPreset_Changed;

            LayerCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Layer",1, 0, 4);
            LayerCounter.ChangedIndex += LayerCounter_Changed;

            // Its maximum is raised to the number of combo sprites minus one on every selection.
            ComboSpriteCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "ComboSprite",0, 0, 0);
            ComboSpriteCounter.ChangedIndex += ChangedComboSprite;

            resetToDefaultButton = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Reset Size", TextLocation.MiddleMiddle);
            resetToDefaultButton.Clicked += ResetToDefaultButton_Clicked;

            // Starts with an empty selection, which leaves only the header in UIControls.
            SetSelectedGameObject(null);
        }

        /// <summary>
        /// Only a PlaceableAnimatedObject takes the value. Any other selection ignores the change.
        /// </summary>
        private void AnimSpeedCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                PlaceableAnimatedObject anim = prefabGameObject as PlaceableAnimatedObject;
                if (anim != null)
                {
                    anim.AnimSpeed = AnimSpeedCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Writes the frame count into an animated placeable. Any other type ignores it.
        /// </summary>
        private void FrameCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                PlaceableAnimatedObject anim = prefabGameObject as PlaceableAnimatedObject;
                if (anim != null)
                {
                    anim.Frames = FrameCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// For a placed instance, the instance resets its own size. If there is no instance but the
        /// object is a level exit, the exit's start point is recomputed from its location instead.
        /// </summary>
        private void ResetToDefaultButton_Clicked(object sender)
        {
            if (SelectedPrefab != null)
            {
                SelectedPrefab.ResetSize();
            }
            else if (SelectedPrefabGameObjectNoLocation != null)
            {
                if (SelectedPrefabGameObjectNoLocation is ScriptObject_LevelExit)
                {
                    ScriptObject_LevelExit exit = SelectedPrefabGameObjectNoLocation as ScriptObject_LevelExit;
                    // The start point goes half a GAME_OBJECT_SIZE right of the location and four
                    // sizes above it. If the size were 32 and the location (100, 200), the start
                    // point would be (116, 72).
                    exit.StartPoint = new Point(exit.Location.X + EditorGameObjectState.GAME_OBJECT_SIZE / 2,
                    exit.Location.Y - EditorGameObjectState.GAME_OBJECT_SIZE * 4);
                }
                
            }
        }

        /// <summary>
        /// Drops the collision component, then reselects the same instance so the button list swaps
        /// Edit and Remove for Add Collision.
        /// </summary>
        private void RemoveCollisionButton_Clicked(object sender)
        {
            if (prefabGameObject != null)
            {
                prefabGameObject.collisionComp = null;
                SetSelectedPrefab(SelectedPrefab);
            }
        }

        /// <summary>
        /// Hands the object to the game mode editor's collision editing.
        /// </summary>
        private void EditCollisionButton_Clicked(object sender)
        {
            if (prefabGameObject != null)
            {
                GameStateGameModeEditor.EditPrefabCollision(prefabGameObject);
            }
        }

        /// <summary>
        /// Hands the object to the game mode editor's tree shake editing. The button is listed only
        /// for TreeShake interactables.
        /// </summary>
        private void EditTreeShakeButton_Clicked(object sender)
        {
            if (prefabGameObject != null)
            {
                GameStateGameModeEditor.EditTreeShake(prefabGameObject);
            }
        }

        /// <summary>
        /// Attaches a fresh, empty collision component and reselects the instance so Edit and
        /// Remove Collision replace the Add button.
        /// </summary>
        private void AddCollisionButton_Clicked(object sender)
        {
            if (prefabGameObject != null)
            {
                prefabGameObject.collisionComp = new Component_Collision();
                SetSelectedPrefab(SelectedPrefab);
            }
        }

        /// <summary>
        /// The counter's numeric value becomes the DrawLayer directly. With the maximum set to 4,
        /// the values 0 to 4 map to the enum members with those numbers.
        /// </summary>
        private void LayerCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                prefabGameObject.drawLayer = (DrawLayer)LayerCounter.CounterValue;
            }
        }

        /// <summary>
        /// Leaves the current object untouched. It builds a new ComboSpriteGameObject with the
        /// chosen index and asks the prefab manager for a matching existing or new prefab ID, then
        /// repoints the selected instance at it. Finally it recounts prefab uses over the whole
        /// map, so the use count in Draw stays correct.
        /// </summary>
        void ChangedComboSprite()
        {
            if (SelectedPrefab != null)
            {
                ComboSpriteGameObject obj = new ComboSpriteGameObject();
                obj.ComboSpriteIdx = ComboSpriteCounter.CounterValue;
                SelectedPrefab.PrefabID = GameStateGameModeEditor.EditorPrefabManager.CreateOrGetPrefabID(obj);
                GameStateGameModeEditor.EditorPrefabManager.GenerateUseCountFromMap(GameStateGameModeEditor.currentMap.PrefabObjects);
            }
        }

        /// <summary>
        /// Outside brush mode, the comma and period keys step a placeable object's sprite backward
        /// or forward through all hand-created sprites. After each step, the object, the sprite
        /// button and the instance are resized.
        /// </summary>
        public override void Update(int startY)
        {
            base.Update(startY);
            if (GameStateGameModeEditor.GameObjectBrushMode == false)
            {
                if (BaseGame.WasKeyPressed(Keys.OemComma))
                {
                    if (prefabGameObject != null)
                    {
                        if (prefabGameObject is PlaceableObject)
                        {
                            PlaceableObject placeObj = prefabGameObject as PlaceableObject;
                            // Stepping back from index 0 wraps to the last sprite. With 50
                            // sprites, index 0 becomes 49.
                            placeObj.SpriteIdx = placeObj.SpriteIdx - 1;
                            if (placeObj.SpriteIdx < 0)
                            {
                                placeObj.SpriteIdx = BaseGame.allSprites.sprites.Count - 1;
                            }
                            // The object is sized at twice the sprite's source rectangle, while
                            // the panel button shows the sprite at its native size.
                            placeObj.UpdateSize(BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Height * 2);
                            SpriteChoiceButton.sprite = placeObj.SpriteIdx;
                            SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Width, BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Height);
                            // Recomputes the placed instance's size from the object size just
                            // changed.
                            SelectedPrefab.UpdateSize();
                        }
                    }
                }
                else if (BaseGame.WasKeyPressed(Keys.OemPeriod))
                {
                    if (prefabGameObject != null)
                    {
                        if (prefabGameObject is PlaceableObject)
                        {
                            PlaceableObject placeObj = prefabGameObject as PlaceableObject;
                            // Stepping forward past the last sprite wraps to 0. With 50 sprites,
                            // index 49 becomes 0.
                            placeObj.SpriteIdx = placeObj.SpriteIdx + 1;
                            if (placeObj.SpriteIdx > BaseGame.allSprites.sprites.Count - 1)
                            {
                                placeObj.SpriteIdx = 0;
                            }
                            placeObj.UpdateSize(BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Height * 2);
                            SpriteChoiceButton.sprite = placeObj.SpriteIdx;
                            SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Width, BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Height);
                            SelectedPrefab.UpdateSize();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the flag onto any selected object, though the checkbox is only listed for
        /// placeable objects.
        /// </summary>
        private void IsFlower_EnabledChanged()
        {
            if (prefabGameObject != null)
            {
                ScriptableGameObject obj = prefabGameObject;
                if (obj != null)
                {
                    obj.IsFlower = IsFlowerCheckbox.Checked;
                }
            }
        }

        /// <summary>
        /// Switches the editor to prefab mode for the selected instance.
        /// </summary>
        private void ChangePrefabButton_Clicked(object sender)
        {
            GameStateGameModeEditor.ChangeToPrefabMode(SelectedPrefab);
        }

        /// <summary>
        /// Stores the growing stage on an interactable. The counter's maximum is set to 3 on every
        /// selection.
        /// </summary>
        private void GrowingStage_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.GrowingStage = GrowingStageCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Stores the chosen growable preset index on an interactable.
        /// </summary>
        private void GrowingPreset_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.GrowingPreset = GrowingPresetCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Stores the preset index, then shows that preset's name as the counter's text. The index
        /// is used directly in Presets, so it depends on the counter bounds from
        /// UpdateMinMaxLootTableValues to stay in range.
        /// </summary>
        private void SpawnPreset_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.SpawnPreset = SpawnPresetCounter.CounterValue;
                    SpawnPresetCounter.SetText(SpawnPresetManager.Presets[interactableObj.SpawnPreset].Name);
                }
            }
        }

        /// <summary>
        /// The undo operation is pushed while the instance is still valid, and only then is the
        /// instance removed from the map. Clearing the selection afterwards leaves only the header
        /// in the panel.
        /// </summary>
        private void DeleteButton_Clicked(object sender)
        {
            UndoOperationGameObject op = new UndoOperationGameObject(GameObjectOperation.REMOVE, new List<PrefabObject>() { SelectedPrefab });
            GameStateGameModeEditor.undoManager.PushToStack(op);

            GameStateGameModeEditor.currentMap.RemovePrefabObject(SelectedPrefab);
            SetSelectedGameObject(null);
        }

        /// <summary>
        /// Stores the item ID the pickup stands in for and labels the counter with that item's name
        /// from FullItemList, which the ID indexes directly.
        /// </summary>
        private void PickupID_Changed()
        {
            if (prefabGameObject != null)
            {
                SimplePickupableObject pickupObj = prefabGameObject as SimplePickupableObject;
                if (pickupObj != null)
                {
                    pickupObj.StandinForObjectID = StandinPickupIDCounter.CounterValue;
                    StandinPickupIDCounter.SetText(LootManager.FullItemList[pickupObj.StandinForObjectID].Name);
                }
            }
        }

        /// <summary>
        /// The item chosen in the item picker becomes the selected pickup's stand-in item.
        /// </summary>
        internal void SetPickup(int itemID)
        {
            // After setting the counter, the handler is called directly so that the pickup and the
            // shown item name follow the new ID.
            StandinPickupIDCounter.SetValue(itemID);
            PickupID_Changed();
        }

        /// <summary>
        /// Stores the book ID, which is bounded by the number of books minus one.
        /// </summary>
        private void BookID_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.BookID = BookIDCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Stores the refresh chance. Its counter is bounded from 1 to 100 on every selection.
        /// </summary>
        private void RefreshProbabilityCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.RefreshProbability = RefreshProbabilityCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Opens the loot table editor at the current index. The callback feeds the returned index
        /// through the same path as a counter step, so the object and the label both update.
        /// </summary>
        private void LootTableCounter_ClickedText()
        {
            // The table shown when the editor is left becomes this object's table.
            GameStateGameModeEditor.GoToLootTableEditor(LootTableCounter.CounterValue, idx => { LootTableCounter.SetValue(idx); LootTableCounter_Changed(); });
        }

        /// <summary>
        /// Stores the initial refresh time. Its bounds are the same one-year limit in hours as the
        /// hours refresh counter.
        /// </summary>
        private void InitialRefreshCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.InitialRefreshTime = InitialRefreshCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Stores the loot table index and shows that table's name. The index is used directly in
        /// LootTables, so the counter's maximum of the table count minus one keeps it valid.
        /// </summary>
        private void LootTableCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.LootTableIdx = LootTableCounter.CounterValue;
                    LootTableCounter.SetText(LootManager.LootTables[interactableObj.LootTableIdx].Name);
                }
            }
        }

        /// <summary>
        /// Stores how many hours the interactable takes to refresh.
        /// </summary>
        private void HoursRefreshCounter_Changed()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.HoursToRefresh = HoursRefreshCounter.CounterValue;
                }
            }
        }

        /// <summary>
        /// Only a sign interactable takes the text, as its Message.
        /// </summary>
        private void DisplayText_Changed(string newname)
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null && interactableObj.type == InteractType.Sign)
                {
                    interactableObj.Message = newname;
                }
            }
        }

        /// <summary>
        /// Sets the selected sign's text index (its CustomData), as picked in the sign preview.
        /// </summary>
        internal void ChangeTextCounter(int textIndex)
        {
            // Writes the index into CustomData for any selected object, with no type check.
            if (prefabGameObject != null)
            {
                prefabGameObject.CustomData = textIndex;
            }
        }

        /// <summary>
        /// Renames whatever object is selected.
        /// </summary>
        private void Name_Changed(string newname)
        {
            if (prefabGameObject != null)
            {
                prefabGameObject.Name = newname;
            }
        }

        /// <summary>
        /// Toggling sets the object's flag and the button's expanded display, then applies the
        /// first sprite index again. The button then resizes to the sprite of that index in the
        /// other sprite set.
        /// </summary>
        private void ExpandedSpriteChoice_EnabledChanged()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.ExpandedSprite = ExpandedSpriteChoiceCheckbox.Checked;
                    SpriteChoiceButton.expanded = interactableObj.ExpandedSprite;

                    // Without this guard, ChooseSprite would add a sprite entry to an object that
                    // had none.
                    if (interactableObj.ObjectSprites.Count > 0)
                    {
                        ChooseSprite(interactableObj.ObjectSprites[0].SpriteIdx, interactableObj);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the alpha flag on an interactable.
        /// </summary>
        private void UseSpriteAlpha_EnabledChanged()
        {
            if (prefabGameObject != null)
            {
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    interactableObj.UseSpriteAlpha = UseSpriteAlphaCheckbox.Checked;
                }
            }
        }

        /// <summary>
        /// Passes the dropdown's index to the marker's SetType.
        /// </summary>
        private void ChangedMarkerType()
        {
            if (prefabGameObject != null)
            {
                ScriptObject_LevelMarker obj = prefabGameObject as ScriptObject_LevelMarker;
                if (obj != null)
                {
                    obj.SetType(MarkerTypeDropdown.Index);
                }
            }
        }

        /// <summary>
        /// Does nothing unless a GoToLevel action has been assigned.
        /// </summary>
        private void GoToLevelButton_Clicked(object sender)
        {
            if(GoToLevel != null)
            {
                GoToLevel();
            }
        }

        /// <summary>
        /// The exit's destination marker is the dropdown's current option text.
        /// </summary>
        private void ChangedMarkerName()
        {
            if (prefabGameObject != null)
            {
                ScriptObject_LevelExit obj = prefabGameObject as ScriptObject_LevelExit;
                if (obj != null)
                {
                    obj.DestinationMarker = MarkerNameDropdown.CurrentOption;
                }
            }
        }

        /// <summary>
        /// Guards HandleReturnFromSpriteEditor against re-entry. While a returned sprite is being
        /// applied, a nested call returns at once.
        /// </summary>
        bool inChosenSprite = false;
        /// <summary>
        /// Decides which of a destructible object's two sprites the next returned index replaces.
        /// The second sprite button sets it and the first clears it.
        /// </summary>
        bool ChoosingSecond = false;
        /// <summary>
        /// Opens the sprite list editor. For a destructible object it preselects the destroyed
        /// sprite in hand-created mode. The handler is added with += on every click, but is later
        /// cleared by assigning null.
        /// </summary>
        private void SecondSpriteChoice_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();

            if (prefabGameObject != null)
            {
                DestructibleObject obj = prefabGameObject as DestructibleObject;
                if (obj != null)
                {
                    ChoosingSecond = true;
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(obj.DestroyedSpriteIdx);
                }
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += HandleReturnFromSpriteEditor;
        }

        /// <summary>
        /// Opens the sprite list editor in the mode that fits the object's type and preselects its
        /// current sprite. The type checks run one after another, so if an object matched more than
        /// one cast, the last matching block's mode and index would win.
        /// </summary>
        private void SpriteChoice_Clicked(object sender)
        {
            BaseGame.ToggleSpriteListEditorMode();

            if (prefabGameObject != null)
            {
                InteractableObject obj = prefabGameObject as InteractableObject;
                if (obj != null)
                {
                    // An interactable's ExpandedSprite flag chooses between the generated and the
                    // hand-created sprite sets.
                    if (obj.ExpandedSprite)
                    {
                        BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                    }
                    else
                    {
                        BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED);
                    }
                    if (obj.ObjectSprites.Count > 0)
                    {
                        BaseGame.spriteListEditor.SetSelectedSpriteIndex(obj.ObjectSprites[0].SpriteIdx);
                    }
                }

                DestructibleObject destructObj = prefabGameObject as DestructibleObject;
                if (destructObj != null)
                {
                    // Marks the next returned sprite as the intact one, not the destroyed one.
                    ChoosingSecond = false;
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(destructObj.SpriteIdx);
                }

                PlaceableObject placeObj = prefabGameObject as PlaceableObject;
                if (placeObj != null)
                {
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.HAND_CREATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(placeObj.SpriteIdx);
                }

                // Animated placeables index expandedSprites, so the editor opens in generated mode
                // for them.
                PlaceableAnimatedObject placeAnim = prefabGameObject as PlaceableAnimatedObject;
                if (placeAnim != null)
                {
                    BaseGame.spriteListEditor.ChangeSelectMode(SpriteSelectionMode.GENERATED);
                    BaseGame.spriteListEditor.SetSelectedSpriteIndex(placeAnim.SpriteIdx);
                }
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction += HandleReturnFromSpriteEditor;
        }

        /// <summary>
        /// Applies a sprite chosen in the sprite list editor to every type the selection matches.
        /// Interactables first take the editor's mode as their expanded flag. Destructible and
        /// placeable objects accept the index only in hand-created mode, because they look it up in
        /// allSprites.sprites. Animated placeables always use expandedSprites.
        /// </summary>
        void HandleReturnFromSpriteEditor(int newIdx)
        {
            if (inChosenSprite)
            {
                return;
            }
            inChosenSprite = true;
            InteractableObject obj = prefabGameObject as InteractableObject;
            if (obj != null)
            {
                // The flag is synced before ChooseSprite, so the sprite is looked up in the set
                // the index came from.
                SetExpandedChoice(obj);
                ChooseSprite(newIdx, obj);
            }

            //destructible object
            DestructibleObject destructObj = prefabGameObject as DestructibleObject;
            if (destructObj != null)
            {
                // In generated mode the index refers to expandedSprites, so applying it here would
                // point into the wrong list; such a pick is ignored.
                if (BaseGame.spriteListEditor.IsExpandedSpriteMode() == false)
                {
                    if (ChoosingSecond == true)
                    {
                        SecondSpriteChoiceButton.sprite = newIdx;
                        SecondSpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[newIdx].sourcerect.Width, BaseGame.allSprites.sprites[newIdx].sourcerect.Height);
                        destructObj.DestroyedSpriteIdx = newIdx;
                    }
                    else
                    {
                        SpriteChoiceButton.sprite = newIdx;
                        SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[newIdx].sourcerect.Width, BaseGame.allSprites.sprites[newIdx].sourcerect.Height);
                        destructObj.SpriteIdx = newIdx;
                    }

                    // The world size is twice the sprite's source rectangle. After that, the
                    // instance recomputes its own size from the object's new size.
                    destructObj.UpdateSize(BaseGame.allSprites.sprites[newIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[newIdx].sourcerect.Height * 2);
                    SelectedPrefab.ResetSize();

                    // The sprite button's height may have changed, so the controls below it are
                    // laid out again.
                    ChangeYStart();
                }
            }

            //placeable object
            PlaceableObject placeObj = prefabGameObject as PlaceableObject;
            if (placeObj != null)
            {
                if (BaseGame.spriteListEditor.IsExpandedSpriteMode() == false)
                {
                    placeObj.SpriteIdx = newIdx;
                    placeObj.UpdateSize(BaseGame.allSprites.sprites[newIdx].sourcerect.Width * 2, BaseGame.allSprites.sprites[newIdx].sourcerect.Height * 2);
                    SpriteChoiceButton.sprite = newIdx;
                    SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[newIdx].sourcerect.Width, BaseGame.allSprites.sprites[newIdx].sourcerect.Height);
                }
            }

            //animated placeable object
            PlaceableAnimatedObject placeAnim = prefabGameObject as PlaceableAnimatedObject;
            if (placeAnim != null)
            {
                placeAnim.SetNewSprite(newIdx);
                placeAnim.UpdateSize(BaseGame.allSprites.expandedSprites[newIdx].sourcerect.Width * 2, BaseGame.allSprites.expandedSprites[newIdx].sourcerect.Height * 2);
                SpriteChoiceButton.sprite = newIdx;
                // Neither side of the button drops below 16. An 8 by 40 sprite gives a 16 by 40
                // button.
                SpriteChoiceButton.UpdateLocationSize(Math.Max(16, BaseGame.allSprites.expandedSprites[newIdx].sourcerect.Width), Math.Max(16, BaseGame.allSprites.expandedSprites[newIdx].sourcerect.Height));

                ChangeYStart();
            }
            // Removes every subscriber and releases the guard once all matching types have been
            // updated.
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
            inChosenSprite = false;
        }

        /// <summary>
        /// Makes sure the object has at least one sprite entry and writes the index into the first
        /// one. The button is then sized from the sprite in the set chosen by ExpandedSprite; if
        /// GetSprite returns null, the button keeps its old size. The pending sprite editor
        /// callback is cleared here too.
        /// </summary>
        private void ChooseSprite(int newIdx, InteractableObject interact)
        {
            if (interact.ObjectSprites.Count == 0)
            {
                interact.ObjectSprites.Add(new SpriteForObject());
            }
            interact.ObjectSprites[0].SpriteIdx = newIdx;
            SpriteChoiceButton.sprite = newIdx;
            Sprite sprite = interact.ObjectSprites[0].GetSprite(interact.ExpandedSprite);
            if (sprite != null)
            {
                SpriteChoiceButton.UpdateLocationSize(sprite.sourcerect.Width, sprite.sourcerect.Height);
            }
            GameStateGameModeEditor.returnFromSpriteEditorAction = null;
        }

        /// <summary>
        /// Copies the sprite editor's current mode to the button, the object's flag and the
        /// checkbox, so all three agree.
        /// </summary>
        private void SetExpandedChoice(InteractableObject interact)
        {
            SpriteChoiceButton.expanded = BaseGame.spriteListEditor.IsExpandedSpriteMode();
            interact.ExpandedSprite = SpriteChoiceButton.expanded;
            ExpandedSpriteChoiceCheckbox.Checked = SpriteChoiceButton.expanded;
        }

        /// <summary>
        /// Adds one CONTROL_GAP for each entry in UIControls, header included. With 8 entries, that
        /// is 24 pixels more than the base height.
        /// </summary>
        public override int GetPanelContentsHeight()
        {
            return base.GetPanelContentsHeight() + CONTROL_GAP*UIControls.Count;
        }

        /// <summary>
        /// Changing the type changes which type-specific controls apply, so the instance is
        /// selected again to rebuild the list.
        /// </summary>
        private void ChangedInteractableType()
        {
            if (prefabGameObject != null)
            {
                InteractableObject obj = prefabGameObject as InteractableObject;
                if (obj != null)
                {
                    obj.SetType(InteractableTypeDropdown.Index);
                    SetSelectedPrefab(SelectedPrefab);
                }
            }
        }

        /// <summary>
        /// Only lays the controls out again, because an opened or closed list changes its height.
        /// </summary>
        public void ChangedDropDown()
        {
            ChangeYStart();
        }

        /// <summary>
        /// For an exit, sets the destination level and reloads the marker choices for that level.
        /// For an interior, passes the level to SetDestinationLevel.
        /// </summary>
        public void ChangedLevelName()
        {
            if (prefabGameObject != null)
            {
                ScriptObject_LevelExit obj = prefabGameObject as ScriptObject_LevelExit;
                if (obj != null)
                {
                    obj.DestinationLevel = LevelNameDropdown.CurrentOption;
                    MarkerNameDropdown.UpdateChoices(GameStateGameModeEditor.currentOverview.GetMarkersForLevel(obj.DestinationLevel));
                }

                ScriptObject_Interior interior = prefabGameObject as ScriptObject_Interior;
                if (interior != null)
                {
                    interior.SetDestinationLevel(LevelNameDropdown.CurrentOption);
                }
            }
        }

        /// <summary>
        /// Anything that is not a PrefabObject becomes null and clears the panel. Otherwise the
        /// edited object is the one stored in PrefabsForDrawing under the instance's PrefabID.
        /// </summary>
        public void SetSelectedPrefab(IPrefab objectToSelect)
        {
            SelectedPrefab = objectToSelect as PrefabObject;
            if (SelectedPrefab != null)
            {
                SetSelectedGameObject(GameStateGameModeEditor.EditorPrefabManager.PrefabsForDrawing[SelectedPrefab.PrefabID].fabbedObject);
            }
            else
            {
                SetSelectedGameObject(null);
            }
        }

        /// <summary>
        /// Re-reads the selected object's values into the controls, after an undo changed them.
        /// </summary>
        internal void RefreshInfo()
        {
            // Selects the same object again, so every shown control reloads its value from it.
            SetSelectedGameObject(prefabGameObject);
        }

        /// <summary>
        /// Rebuilds the panel for the given object. The header always comes first, because
        /// ChangeYStart skips index 0. The counter bounds are refreshed before any values are
        /// loaded. The per-type blocks below are independent ifs, not else-ifs, so an object gets
        /// the controls of every type it matches.
        /// </summary>
        public void SetSelectedGameObject(ScriptableGameObject objectToSelect)
        {
            prefabGameObject = objectToSelect;
            UIControls.Clear();
            UIControls.Add(HeaderButton);
            UpdateMinMaxLootTableValues();

            if (prefabGameObject != null)
            {
                SelectedGameObject?.Invoke();
                // Grouping members are removed by the grouping editor, so the panel leaves out the
                // Delete button for them.
                if (!InGroupEditing) UIControls.Add(DeleteButton);
                if(SelectedPrefab != null)
                {
                    UIControls.Add(ChangePrefabButton);

                    // Exactly one of the two states is offered: Add when there is no collision
                    // component, Edit and Remove when there is one.
                    if (prefabGameObject.collisionComp == null)
                    {
                        UIControls.Add(addCollisionButton);
                    }
                    else
                    {
                        UIControls.Add(editCollisionButton);
                        UIControls.Add(removeCollisionButton);
                    }
                }
                
                NameTextBox.Active = false;
                NameTextBox.SetName(prefabGameObject.Name);
                UIControls.Add(NameTextBox);

                // Loaded for every object, even though the counter is only listed for some types.
                LayerCounter.SetValue((int)prefabGameObject.drawLayer);

                ScriptObject_LevelExit exit = prefabGameObject as ScriptObject_LevelExit;
                if (exit != null)
                {
                    UIControls.Add(LevelNameDropdown);
                    UIControls.Add(GoToLevelButton);
                    UIControls.Add(resetToDefaultButton);
                    LevelNameDropdown.Active = false;
               
                    // The level list is reloaded before the exit's destination is chosen in it, so
                    // a level created since the last selection can still be matched.
                    LevelNameDropdown.UpdateChoices(GameStateGameModeEditor.currentOverview.GetListOfLevels());
                    LevelNameDropdown.SetCurrentOption(exit.DestinationLevel);
                }

                SimplePickupableObject pickup = prefabGameObject as SimplePickupableObject;
                if (pickup != null)
                {
                    UIControls.Add(StandinPickupIDCounter);
                    UIControls.Add(LayerCounter);

                    StandinPickupIDCounter.SetValue(pickup.StandinForObjectID);
                    StandinPickupIDCounter.SetText(LootManager.FullItemList[pickup.StandinForObjectID].Name);
                }

                //interactable object
                InteractableObject interactableObj = prefabGameObject as InteractableObject;
                if (interactableObj != null)
                {
                    UIControls.Add(InteractableTypeDropdown);
                    UIControls.Add(SpriteChoiceButton);
                    UIControls.Add(ExpandedSpriteChoiceCheckbox);
                    UIControls.Add(UseSpriteAlphaCheckbox);
                    UIControls.Add(LayerCounter);

                    // Tree shakes get the loot and refresh counters plus the tree shake editor
                    // button, each loaded from the object.
                    if (interactableObj.type == InteractType.TreeShake)
                    {
                        UIControls.Add(LootTableCounter);
                        UIControls.Add(HoursRefreshCounter);
                        UIControls.Add(InitialRefreshCounter);
                        UIControls.Add(RefreshProbabilityCounter);
                        UIControls.Add(editTreeShakeButton);

                        LootTableCounter.SetValue(interactableObj.LootTableIdx);
                        // Like the counter handler, the counter shows the loot table's name
                        // instead of its number.
                        LootTableCounter.SetText(LootManager.LootTables[interactableObj.LootTableIdx].Name);
                        HoursRefreshCounter.SetValue(interactableObj.HoursToRefresh);
                        InitialRefreshCounter.SetValue(interactableObj.InitialRefreshTime);
                        RefreshProbabilityCounter.SetValue(interactableObj.RefreshProbability);
                    }

                    if (interactableObj.type == InteractType.Book)
                    {
                        UIControls.Add(BookIDCounter);
                        BookIDCounter.SetValue(interactableObj.BookID);
                    }
                    // Loaded from the object after the controls are listed. When the object has no
                    // sprite entries, the sprite button keeps whatever sprite it showed before.
                    ExpandedSpriteChoiceCheckbox.Checked = interactableObj.ExpandedSprite;
                    UseSpriteAlphaCheckbox.Checked = interactableObj.UseSpriteAlpha;
                    InteractableTypeDropdown.SetCurrentOption(interactableObj.type.ToString());
             
                    if (interactableObj.ObjectSprites.Count > 0)
                    {
                        SpriteChoiceButton.sprite = interactableObj.ObjectSprites[0].SpriteIdx;
                        SpriteChoiceButton.expanded = interactableObj.ExpandedSprite;
                    }

                    // Only signs list the display text box, filled with the sign's message.
                    if (interactableObj.type == InteractType.Sign)
                    {
                        DisplayTextBox.SetName(interactableObj.Message);
                        UIControls.Add(DisplayTextBox);
                    }
                    // Farmable areas and auto growers get both growing counters.
                    if (interactableObj.type == InteractType.FarmableArea || interactableObj.type == InteractType.AutoGrower)
                    {
                        GrowingPresetCounter.SetValue(interactableObj.GrowingPreset);
                        GrowingStageCounter.SetValue(interactableObj.GrowingStage);
                        UIControls.Add(GrowingPresetCounter);
                        UIControls.Add(GrowingStageCounter);
                    }
                    // Ponds and beehives get the spawn preset counter, labelled with the preset's
                    // name.
                    if (interactableObj.type == InteractType.Pond || interactableObj.type == InteractType.BeeHive)
                    {
                        SpawnPresetCounter.SetValue(interactableObj.SpawnPreset);
                        SpawnPresetCounter.SetText(SpawnPresetManager.Presets[interactableObj.SpawnPreset].Name);
                        UIControls.Add(SpawnPresetCounter);
                    }
                }

                // Interiors reuse the level dropdown and the Go to level button, but not the reset
                // button.
                ScriptObject_Interior interior = prefabGameObject as ScriptObject_Interior;
                if (interior != null)
                {
                    UIControls.Add(LevelNameDropdown);
                    UIControls.Add(GoToLevelButton);
                    LevelNameDropdown.UpdateChoices(GameStateGameModeEditor.currentOverview.GetListOfLevels());
                    LevelNameDropdown.SetCurrentOption(interior.DestinationLevel);
                }

                ScriptObject_LevelMarker marker = prefabGameObject as ScriptObject_LevelMarker;
                if (marker != null)
                {
                    UIControls.Add(MarkerTypeDropdown);
                    MarkerTypeDropdown.SetCurrentOption(marker.typeOfMarker.ToString());
                }
                // Destructible objects show two sprite buttons, intact and destroyed. Both are
                // sized from hand-created sprites and never expanded.
                DestructibleObject destObj = prefabGameObject as DestructibleObject;
                if (destObj != null)
                {
                    UIControls.Add(SpriteChoiceButton);
                    UIControls.Add(SecondSpriteChoiceButton);
                    UIControls.Add(LayerCounter);

                    SpriteChoiceButton.sprite = destObj.SpriteIdx;
                    SpriteChoiceButton.expanded = false;
                    SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[destObj.SpriteIdx].sourcerect.Width, BaseGame.allSprites.sprites[destObj.SpriteIdx].sourcerect.Height);

                    SecondSpriteChoiceButton.sprite = destObj.DestroyedSpriteIdx;
                    SecondSpriteChoiceButton.expanded = false;
                    SecondSpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[destObj.DestroyedSpriteIdx].sourcerect.Width, BaseGame.allSprites.sprites[destObj.DestroyedSpriteIdx].sourcerect.Height);
                }

                // Placeable objects show the hand-created sprite at native size, along with the
                // layer, reset and flower controls.
                PlaceableObject placeObj = prefabGameObject as PlaceableObject;
                if (placeObj != null)
                {
                    UIControls.Add(SpriteChoiceButton);
                    UIControls.Add(LayerCounter);
                    UIControls.Add(resetToDefaultButton);
                    UIControls.Add(IsFlowerCheckbox);

                    IsFlowerCheckbox.Checked = placeObj.IsFlower;

                    SpriteChoiceButton.sprite = placeObj.SpriteIdx;
                    SpriteChoiceButton.expanded = false;
                    SpriteChoiceButton.UpdateLocationSize(BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Width, BaseGame.allSprites.sprites[placeObj.SpriteIdx].sourcerect.Height);
                }

                // Combo sprite objects show only the combo index counter, loaded from the object.
                ComboSpriteGameObject comboObj = prefabGameObject as ComboSpriteGameObject;
                if (comboObj != null)
                {
                    UIControls.Add(ComboSpriteCounter);
                    ComboSpriteCounter.SetValue(comboObj.ComboSpriteIdx);
                }

                // Animated placeables show an expanded sprite, at least 16 by 16, along with the
                // frame and speed counters.
                PlaceableAnimatedObject placeAnim = prefabGameObject as PlaceableAnimatedObject;
                if(placeAnim != null)
                {
                    UIControls.Add(SpriteChoiceButton);
                    UIControls.Add(FrameCounter);
                    UIControls.Add(AnimSpeedCounter);

                    SpriteChoiceButton.sprite = placeAnim.SpriteIdx;
                    SpriteChoiceButton.expanded = true;
                    SpriteChoiceButton.UpdateLocationSize(Math.Max(16, BaseGame.allSprites.expandedSprites[placeAnim.SpriteIdx].sourcerect.Width),
                        Math.Max(16, BaseGame.allSprites.expandedSprites[placeAnim.SpriteIdx].sourcerect.Height));
                    FrameCounter.SetValue(placeAnim.Frames);
                    AnimSpeedCounter.SetValue(placeAnim.AnimSpeed);
                }
                // Layout runs only when an object is selected. With no selection, the list holds
                // just the header.
                ChangeYStart();
            }
        }

        /// <summary>
        /// Bounds come from the current sizes of the game data lists. Each maximum of Count - 1
        /// keeps the highest value a valid index; 12 loot tables give 0 to 11.
        /// </summary>
        private void UpdateMinMaxLootTableValues()
        {
            LayerCounter.SetMax(4);
            LootTableCounter.SetMin(0);
            LootTableCounter.SetMax(LootManager.LootTables.Count - 1);

            HoursRefreshCounter.SetMin(0);
            // The limit is one year in hours. If a day had 24 hours, a season 28 days and a year 4
            // seasons, the limit would be 2688.
            HoursRefreshCounter.SetMax(GameStatePlayGame.HOURS_IN_DAY * GameStatePlayGame.DAYS_IN_SEASON * GameStatePlayGame.SEASONS_IN_YEAR);
            InitialRefreshCounter.SetMin(0);
            InitialRefreshCounter.SetMax(GameStatePlayGame.HOURS_IN_DAY * GameStatePlayGame.DAYS_IN_SEASON * GameStatePlayGame.SEASONS_IN_YEAR);
            RefreshProbabilityCounter.SetMin(1);
            RefreshProbabilityCounter.SetMax(100);

            BookIDCounter.SetMin(0);
            BookIDCounter.SetMax(BookManager.Books.Count - 1);
            StandinPickupIDCounter.SetMax(LootManager.FullItemList.Count - 1);

            GrowingPresetCounter.SetMax(GrowablePresetManager.presets.Count - 1);
            SpawnPresetCounter.SetMax(SpawnPresetManager.Presets.Count - 1);
            GrowingStageCounter.SetMax(3);

            ComboSpriteCounter.SetMax(BaseGame.comboSpriteData.comboSprites.Count - 1);
        }

        /// <summary>
        /// Stacks every control after the header below it, indented 10 pixels. Each control starts
        /// where the previous one ended plus CONTROL_GAP. With a 20-high header and a 20-high first
        /// control, the first control sits at header Y + 20 and the second at Y + 43.
        /// </summary>
        internal override void ChangeYStart()
        {
            int currY = HeaderButton.Location.Height;

            for (int i = 1; i < UIControls.Count; i++)
            {
                UIControls[i].UpdateLocation(HeaderButton.Location.X + 10, HeaderButton.Location.Y + currY);
                currY += UIControls[i].GetHeight() + CONTROL_GAP;
            }
            // The sprite buttons keep the Y they were just given but move further right, to an
            // indent of 50.
            SpriteChoiceButton.UpdateLocation(HeaderButton.Location.X + 50, SpriteChoiceButton.Location.Y);
            SecondSpriteChoiceButton.UpdateLocation(HeaderButton.Location.X + 50, SecondSpriteChoiceButton.Location.Y);
        }

        /// <summary>
        /// Draws the panel, then, for a placed instance, how many times its PrefabID is used in the
        /// current map.
        /// </summary>
        public override void Draw(BaseGame game)
        {
            base.Draw(game);
            if (SelectedPrefab != null)
            {
                // The count is drawn just right of the Change Prefab button. That button is listed
                // under the same condition, a non-null SelectedPrefab, so the text sits beside it.
                game.DrawSmallString(GameStateGameModeEditor.EditorPrefabManager.GetUsesOfPrefabInLevel(SelectedPrefab.PrefabID, GameStateGameModeEditor.GetCurrentMapID()) + " uses in level", new Vector2(ChangePrefabButton.Location.Right + 5, ChangePrefabButton.Location.Y + 5), Color.White);
            }
        }
    }
}
