/*
 * Editor panel for a multi-object selection. It turns the selected placeables into a new combo
 * sprite, merges the selection into one grouping prefab, sets the layer of every selected object
 * and assigns them a home from the current map. All actions read the shared selection list in
 * EditorGameObjectState, and layer and grouping changes push undo operations before changing the
 * map. Init copies the first selected object's layer into the counter and refills the home
 * choices, and ChangeYStart stacks the controls under the header. Update adds Alt+Up and Alt+Down
 * shortcuts that step the layer when more than one object is selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor
{
    public class PanelMultiSelect : PanelBase
    {
        private EditorGameObjectState gameObjectState;
        /// <summary>
        /// Height of the buttons and the counter; the dropdown uses 25 instead.
        /// </summary>
        static int CONTROL_HEIGHT = 20;
        GUIControlButton createComboSprite;
        GUIControlButton createGrouping;
        GUIControlDropdown HomeDropdown;
        GUIControlCounter layerCounter;

        public PanelMultiSelect(int x, int y, EditorGameObjectState inGameObjectState)
            : base(x, y, "Selection")
        {
            this.gameObjectState = inGameObjectState;
            // Controls are created at 0,0 and only placed by ChangeYStart.
            createComboSprite = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Create ComboSprite", TextAlignment.MIDDLE);
            createComboSprite.Clicked += CreateComboSprite_Clicked;
            createGrouping = new GUIControlButton(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Create Grouping", TextAlignment.MIDDLE);
            createGrouping.Clicked += CreateGrouping_Clicked;
            layerCounter = new GUIControlCounter(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, CONTROL_HEIGHT), "Layer", 0, 0, 4);
            layerCounter.ChangedIndex += LayerCounter_Changed;
            // Starts with no choices; SetupHomeDropdown fills them once a map is open.
            HomeDropdown = new GUIControlDropdown(new Rectangle(0, 0, EditorPanel.CONTROL_WIDTH, 25), "", new string[] { }, 0, -1, false);
            HomeDropdown.ChangedIndex += HomeDropdown_Changed;
            HomeDropdown.ChangedDropDown += ChangedDropDown;

            this.UIControls.Add(createComboSprite);
            this.UIControls.Add(createGrouping);
            this.UIControls.Add(layerCounter);
            this.UIControls.Add(HomeDropdown);
        }

        private void SetupHomeDropdown()
        {
            // With no current map, the earlier choices are kept unchanged.
            if (GameStateGameModeEditor.currentMap != null) // on the editor populate it here
            {
                HomeDropdown.SetChoices(GameStateGameModeEditor.currentOverview.GetHouseNamesOnMap(GameStateGameModeEditor.currentMap));
            }
        }

        public void ChangedDropDown()
        {
            // Re-runs the stacking of controls whenever the dropdown reports this event.
            ChangeYStart();
        }

        void HomeDropdown_Changed(int newvalue)
        {
            // Guards against an empty dropdown. Every selected object then gets the same home ID,
            // taken from the dropdown's Index rather than the value passed in.
            if (HomeDropdown.OptionCount > 0)
            {
                for (int i = 0; i < this.gameObjectState.selectedobjects.Count; i++)
                {
                    this.gameObjectState.selectedobjects[i].SetHomeID(GameStateGameModeEditor.currentOverview.GetHomeIDOnMap(HomeDropdown.Index));
                }
            }
        }

        void LayerCounter_Changed()
        {
            ChangeLayerOfSelectedObjects(layerCounter.CounterValue);
        }

        private void ChangeLayerOfSelectedObjects(int newLayer)
        {
            // The change applies only if all selected objects share one PrefabID; otherwise
            // nothing changes and a banner is shown.
            if (AreSelectedObjectsAllSameType())
            {
                // The undo entry is pushed before the layers change and records one old layer,
                // that of the first selected object, for the whole selection.
                UndoOperationGameObjectLayer undoOp = new UndoOperationGameObjectLayer(this.gameObjectState.selectedobjects, this.gameObjectState.selectedobjects[0].Layer);
                GameStateGameModeEditor.undoManager.PushToStack(undoOp);
                for (int i = 0; i < this.gameObjectState.selectedobjects.Count; i++)
                {
                    this.gameObjectState.selectedobjects[i].Layer = newLayer;
                }
            }
            else
            {
                BaseGame.AddBanner("More than one type selected so unsupported as it could be dangerous and do the wrong thing...");
            }
        }

        /// <summary>
        /// Requires at least one selected object, since it reads the first one's PrefabID. Every
        /// object, including the first, is compared with it.
        /// </summary>
        private bool AreSelectedObjectsAllSameType()
        {
            int prevType = this.gameObjectState.selectedobjects[0].PrefabID;
            for ( int i = 0; i < this.gameObjectState.selectedobjects.Count; i++ )
            {
                if (this.gameObjectState.selectedobjects[i].PrefabID != prevType )
                {
                    return false;
                }
            }
            return true;
        }

        void CreateComboSprite_Clicked(object sender)
        {
            // At least two objects are needed, and this is checked before anything is built.
            if ( this.gameObjectState.selectedobjects.Count < 2 )
            {
                BaseGame.AddBanner("Not enough objects selected", Color.Red);
                return;
            }

            // All objects are checked first, so an unsupported selection builds nothing.
            for ( int i = 0; i < gameObjectState.selectedobjects.Count; i++ )
            {
                if ( !(gameObjectState.selectedobjects[i].GetGameObject() is PlaceableObject ) &&
                     !(gameObjectState.selectedobjects[i].GetGameObject() is PlaceableAnimatedObject))
                {
                    BaseGame.AddBanner("At least one selected object is not a placeable object, this is not supported..", Color.Red);
                    return;
                }
            }
            ComboSprite comboSprite = new ComboSprite();
            // Each component is stored at its offset from the selection's top-left corner. Objects
            // at 100,50 and 140,30 give a start of 100,30 and offsets of 0,20 and 40,0.
            Point startPoint = GetStartPointOfSelectedObjects();
            for ( int i = 0; i < this.gameObjectState.selectedobjects.Count; i++ )
            {
                if (this.gameObjectState.selectedobjects[i].GetGameObject() is PlaceableObject placeableItem)
                {
                    comboSprite.AddComponent(new ComboSpriteComponent(placeableItem.SpriteIdx, 
                        this.gameObjectState.selectedobjects[i].Location - startPoint), false);
                }
                else if ( this.gameObjectState.selectedobjects[i].GetGameObject() is PlaceableAnimatedObject animItem )
                {
                    comboSprite.AddComponent(new AnimComboSpriteComponent(animItem.SpriteIdx,
                        this.gameObjectState.selectedobjects[i].Location - startPoint), false);
                }
            }
            // The new combo sprite is appended, so its index is Count - 1, and the editor is
            // opened on that index.
            BaseGame.comboSpriteData.comboSprites.Add(comboSprite);
            BaseGame.OpenComboEditor(BaseGame.comboSpriteData.comboSprites.Count - 1);
        }
        void CreateGrouping_Clicked(object sender)
        {
            if ( this.gameObjectState.selectedobjects.Count < 2 )
            {
                BaseGame.AddBanner("Not enough objects selected", Color.Red);
                return;
            }
            // first check if there is a grouping to add these objects to (only one supported)
            GroupingPrefabObject groupingPrefab = null;
            // Only the first grouping found becomes the target; any other groupings in the
            // selection are merged into it below.
            for ( int i = 0; i < this.gameObjectState.selectedobjects.Count; i++ )
            {
                if (this.gameObjectState.selectedobjects[i] is GroupingPrefabObject foundit)
                {
                    groupingPrefab = foundit;
                    break;
                }
            }
            // The extent is taken from the selection as it stands, groupings included, and becomes
            // the grouping's location and size in both branches.
            Rectangle groupedExtent = EditorGameObjectState.GetSelectionExtent(this.gameObjectState.selectedobjects);
            // Holding Shift skips the size limit.
            if ( !BaseGame.IsShiftDown() )
            {
                if ( groupedExtent.Width > 1280 || groupedExtent.Height > 730 ) // 1280*720 seems to be a restriction..
                {
                    BaseGame.AddBanner("Large selection area unsupported (and most probably indicates unintended selection)", Color.Red);
                    return;
                }
            }

            if (groupingPrefab != null)
            {
                // transfer the objects to 1 common one
                for ( int i = 0; i < this.gameObjectState.selectedobjects.Count; i++ )
                {
                    // Other groupings hand over their objects and are removed from the map, while
                    // the target itself is skipped so it is not added into itself.
                    if (gameObjectState.selectedobjects[i] is GroupingPrefabObject addingIntoGroupingObject)
                    {
                        // first verify that it's not the same object (if so, be careful)
                        if (!object.ReferenceEquals(addingIntoGroupingObject, groupingPrefab))
                        {
                            foreach (var groupedObject in addingIntoGroupingObject.groupedObjects)
                            {
                                groupingPrefab.groupedObjects.Add(groupedObject);
                            }
                            GameStateGameModeEditor.currentMap.RemovePrefabObject(addingIntoGroupingObject);
                        }
                    }
                    else
                    {
                        // Plain selected objects go straight into the target's list.
                        groupingPrefab.groupedObjects.Add(gameObjectState.selectedobjects[i] as PrefabObject);
                    }
                }
           
                // make it a bit bigger since more items added.
                groupingPrefab.Location = groupedExtent.Location;
                groupingPrefab.Size = groupedExtent.Size;
                groupingPrefab.UpdateSize();
            }
            else
            {
                // do the grouping and replace with that
                groupingPrefab = new GroupingPrefabObject(groupedExtent.Location, groupedExtent.Size, 1);

                // Every selected object goes into a fresh grouping that covers the selection's
                // extent.
                for (int i = 0; i < gameObjectState.selectedobjects.Count; i++)
                {
                    groupingPrefab.groupedObjects.Add(gameObjectState.selectedobjects[i] as PrefabObject);
                    
                }
            }
            // Adding the grouping and removing the selection are pushed as one combined undo step,
            // before the map is changed.
            UndoOperationGameObject addGroupingUndo = new UndoOperationGameObject(GameObjectOperation.ADD, new List<IPrefab>() { groupingPrefab });
            UndoOperationGameObject deletedGroupedUndo = new UndoOperationGameObject(GameObjectOperation.REMOVE, gameObjectState.selectedobjects);
            UndoOperationCombo combo = new UndoOperationCombo(new List<UndoOperationBase>() { addGroupingUndo, deletedGroupedUndo });
            GameStateGameModeEditor.undoManager.PushToStack(combo);
            // Deletion runs before the add. In the merge case the target grouping is part of the
            // selection, so it is removed here and added back by the next line.
            this.gameObjectState.DeleteSelectedObjects(false);
            this.gameObjectState.AddNewPrefabObject(groupingPrefab, true, false);
        }
        /// <summary>
        /// Takes the smallest X and the smallest Y separately, so the result need not be any
        /// object's location.
        /// </summary>
        Point GetStartPointOfSelectedObjects()
        {
            Point startPoint = this.gameObjectState.selectedobjects[0].Location;
            for (int i = 0; i < this.gameObjectState.selectedobjects.Count; i++)
            {
                if (startPoint.X > this.gameObjectState.selectedobjects[i].Location.X)
                {
                    startPoint.X = this.gameObjectState.selectedobjects[i].Location.X;
                }
                if (startPoint.Y > this.gameObjectState.selectedobjects[i].Location.Y)
                {
                    startPoint.Y = this.gameObjectState.selectedobjects[i].Location.Y;
                }
            }
            return startPoint;
        }
        public override void Update(int startY)
        {
            base.Update(startY);
            // The shortcuts only act when more than one object is selected.
            if ( this.gameObjectState.selectedobjects.Count > 1 )
            {
                // for shortcuts.
                if ( BaseGame.IsAltDown() && BaseGame.WasKeyPressed_Old(Keys.Up))
                {
                    // Steps from the first object's layer, clamped to 0 through 4. Init then shows
                    // the first object's layer in the counter, which stays the old one when the
                    // change was refused.
                    int newLayer = this.gameObjectState.selectedobjects[0].Layer + 1;
                    if ( newLayer > 4 )
                    {
                        newLayer = 4;
                    }

                    ChangeLayerOfSelectedObjects(newLayer);
                    Init();
                }
                else if (BaseGame.IsAltDown() && BaseGame.WasKeyPressed_Old(Keys.Down))
                {
                    int newLayer = this.gameObjectState.selectedobjects[0].Layer - 1;
                    if (newLayer < 0)
                    {
                        newLayer = 0;
                    }

                    ChangeLayerOfSelectedObjects(newLayer);
                    Init();
                }
            }
        }

        public override void Draw(BaseGame game)
        {
            base.Draw(game);
            // Selection text lines start just below the header, 20 pixels apart, with one line for
            // each active selection mode.
            int addY = this.HeaderButton.Location.Bottom + 2;
            if ( PanelMisc.SelectsGameObjects() )
            {
                game.DrawString(gameObjectState.GetSelectionString(), 
                    new Vector2(this.HeaderButton.Location.X, addY), Color.White, GlobalFonts.EditorFont);
                addY += 20;
            }
            if ( PanelMisc.SelectsTiles() )
            {
                game.DrawString(gameObjectState.GetTilesSelectionString(),
                    new Vector2(this.HeaderButton.Location.X, addY), Color.White, GlobalFonts.EditorFont);
            }
        }
        internal override void ChangeYStart()
        {
            // Each control is placed 5 pixels below the previous one, starting 25 pixels below the
            // header so the selection text fits above.
            createComboSprite.UpdateLocation(this.HeaderButton.Location.X, this.HeaderButton.Location.Bottom + 25);
            createGrouping.UpdateLocation(this.HeaderButton.Location.X, this.createComboSprite.Location.Bottom + 5);
            this.layerCounter.UpdateLocation(this.HeaderButton.Location.X, this.createGrouping.Location.Bottom + 5);
            this.HomeDropdown.UpdateLocation(this.HeaderButton.Location.X, this.layerCounter.Location.Bottom + 5);
        }

        public override int GetPanelContentsHeight()
        {
            // Reserves 20, plus 40 when both tiles and objects are selected (the two text lines
            // Draw can write), otherwise plus 20.
            return (base.GetPanelContentsHeight() + 20 + (PanelMisc.SelectsTiles() && PanelMisc.SelectsGameObjects() ? 40 : 20));
        }

        internal void Init()
        {
            // With an empty selection, the counter and dropdown keep their old values.
            if (this.gameObjectState.selectedobjects.Count > 0)
            {
                this.layerCounter.SetValue(this.gameObjectState.selectedobjects[0].Layer);
                this.SetupHomeDropdown();
            }
        }

        internal void Refresh()
        {
            Init();
        }
    }
}
