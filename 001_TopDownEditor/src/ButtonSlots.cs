/*
 * Manages the player's item and weapon slots on the gamepad face buttons X, Y and B, with separate
 * sets for combat and non-combat mode, plus a ten-slot keyboard hotbar that both modes share.
 * Mappings live in two master lists. Per-button fields each pick one mapping, and the Active
 * fields hold the one in use, which is cleaned up before another replaces it. Holding a button
 * opens a radial chooser: PrepChooseSlot builds the candidate list and starts the slide-out,
 * Update animates the button rectangles each frame, UpdateChoosingSlot reads input until release
 * and commits through SetNewMapping, and DrawChoosingSlot renders the ring once AtMax is set.
 * DrawActionIcons draws the three buttons and a timed, fading hint for the active mapping's
 * trigger and bumper actions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;using TopDownEditor;

namespace TopDownEditor
{
    public class ButtonSlots
    {
        /// <summary>
        /// Animated copies of the X, Y and B rest rectangles. Update slides and grows these while
        /// the chooser opens and returns them to the UI_ values on close. These initial values use
        /// the static default centre; the constructor replaces them through SetupUIButtonPositions.
        /// </summary>
        public Rectangle DrawUI_X = new Rectangle(UI_MiddleX - 30, UI_MiddleY, 30, 30);
        public Rectangle DrawUI_Y = new Rectangle(UI_MiddleX, UI_MiddleY - 30, 30, 30);
        public Rectangle DrawUI_B = new Rectangle(UI_MiddleX + 30, UI_MiddleY, 30, 30);

        /// <summary>
        /// Centre of the face-button cluster. The 1030/480 defaults only hold until
        /// SetupUIButtonPositions recomputes them from the window size, and being static they are
        /// shared by every instance.
        /// </summary>
        private static int UI_MiddleX = 1030;
        private static int UI_MiddleY = 480;
        /// <summary>
        /// Rest rectangles of the four face buttons around the centre, also rebuilt by
        /// SetupUIButtonPositions. UI_A has no animated copy; it is drawn only as a backing and
        /// serves as the anchor for the action hints.
        /// </summary>
        public static Rectangle UI_X = new Rectangle(UI_MiddleX - 30, UI_MiddleY, 30, 30);
        public static Rectangle UI_Y = new Rectangle(UI_MiddleX, UI_MiddleY - 30, 30, 30);
        public static Rectangle UI_B = new Rectangle(UI_MiddleX + 30, UI_MiddleY, 30, 30);
        public static Rectangle UI_A = new Rectangle(UI_MiddleX, UI_MiddleY + 30, 30, 30);

        /// <summary>
        /// Master list of combat mappings. The Combat_ button fields and ActiveCombatMapping take
        /// their values from it, and GetMappingsToDraw searches it in both modes.
        /// </summary>
        List<SlotMappingBase> AllCombatMappings;

        /// <summary>
        /// Extra rotation added to the chooser ring. ChangeSlotRight adds 30 and ChangeSlotLeft
        /// subtracts 30, and DrawChoosingSlot eases it back to zero to animate the spin.
        /// </summary>
        int slotRotationOffset = 0;

        /// <summary>
        /// Master list of non-combat mappings. Its order decides the constructor's initial button
        /// assignment and the scan order of GetEmptyBottle's fallback and GetFilledBottles.
        /// </summary>
        List<SlotMappingBase> AllNonCombatMappings;

        SlotMappingBase Combat_A_Mapping;
        SlotMappingBase Combat_B_Mapping;
        SlotMappingBase Combat_X_Mapping;
        SlotMappingBase Combat_Y_Mapping;

        /// <summary>
        /// Per-button non-combat mappings. Any of them may be null; the button then draws its bare
        /// coloured icon, and selecting it leaves no active mapping.
        /// </summary>
        SlotMappingBase A_Mapping;
        internal SlotMappingBase B_Mapping;
        internal SlotMappingBase X_Mapping;
        internal SlotMappingBase Y_Mapping;

        /// <summary>
        /// The mapping in use for each mode, or null when none is. The replacement paths call
        /// CleanUp on the old one before overwriting it.
        /// </summary>
        public SlotMappingBase ActiveNonCombatMapping = null;
        public SlotMappingBase ActiveCombatMapping = null;

        public bool combatMode = false;
        /// <summary>
        /// The selected face button. Buttons.RightShoulder serves as the 'nothing selected' value
        /// for the toggle-off paths and as DrawActionIcons' default.
        /// </summary>
        public Buttons ActiveButton = Buttons.X;

        /// <summary>
        /// Animation tuning for Update. Rectangles move speed pixels per call and grow or shrink by
        /// sizegrow pixels on the calls where the countdown sizetick reaches zero, which is one
        /// call in four.
        /// </summary>
        int speed = 6;
        int sizetick = 4;
        int sizegrow = 2;

        /// <summary>
        /// How far a button slides outward while the chooser opens: MAX_RADIUS 90 minus 30 gives 60
        /// pixels.
        /// </summary>
        int MOVE_OUT_POS = ButtonSlots.MAX_RADIUS - 30;

        public static float FADED_ICON_ALPHA = 0.6f;

        /// <summary>
        /// Index into mappingsToChooseFrom of the highlighted choice, -1 before any is picked.
        /// ChangeSlotLeft and ChangeSlotRight wrap it around the list ends.
        /// </summary>
        int currentSlotIdx = -1;

        /// <summary>
        /// Number of ring positions drawn. Twelve positions spaced 30 apart add up to 360, and
        /// position 6 holds the highlighted entry.
        /// </summary>
        static int MAX_COUNT_FOR_CHOICE = 12;
        /// <summary>
        /// The chooser ring starts at DEFAULT_RADIUS and grows by 4 per UpdateChoosingSlot call
        /// until it reaches MAX_RADIUS: going 70, 74, 78, 82, 86, 90 takes five calls.
        /// </summary>
        static int DEFAULT_RADIUS = 70;
        static int MAX_RADIUS = 90;
        
        /// <summary>
        /// Game time of the last thumbstick-driven move in the chooser. A held stick repeats a move
        /// only after HOLD_TICK seconds, so 0.2 allows about five moves per second.
        /// </summary>
        double holdingMoveStart = -1;
        double HOLD_TICK = 0.2;
        internal const float MINIMUM_THUMBSTICK_SENSITIVITY = 0.2f;
        Color textColor = Color.Black;
        int ChooseSlotRadius = ButtonSlots.DEFAULT_RADIUS;

        /// <summary>
        /// Chooser animation state. GoingToMax makes Update slide buttons outward; AtMax stops all
        /// further Update movement and lets DrawChoosingSlot draw. The selecting path of
        /// ActivateSlot clears both so the buttons slide back.
        /// </summary>
        bool GoingToMax = false;
        bool AtMax = false;

        /// <summary>
        /// Candidates shown in the chooser for the current button and category, rebuilt by
        /// PrepChooseSlot. The field is null until the first PrepChooseSlot call, and the chooser
        /// methods that index it depend on that call coming first.
        /// </summary>
        List<SlotMappingBase> mappingsToChooseFrom;

        /// <summary>
        /// Category name shown under the chooser. GetMappingsToDraw sets it from the selected
        /// AbilityType's name.
        /// </summary>
        string CurrentCategory = "";

        /// <summary>
        /// Selected category of each button in each mode. GetMappingsToDraw filters by these and
        /// ChangeButtonByAmount cycles them. Outside demo mode the constructor overwrites them with
        /// the types of the first assigned mappings.
        /// </summary>
        AbilityType combat_x = AbilityType.Melee;
        AbilityType combat_b = AbilityType.CombatGameObject;
        AbilityType combat_y = AbilityType.Ranged;


        AbilityType non_combat_b = AbilityType.Container;
        AbilityType non_combat_x = AbilityType.Tool;
        AbilityType non_combat_y = AbilityType.Throwable;

        /// <summary>
        /// Texture indices looked up in the constructor. Being static, they are looked up again by
        /// each new instance and shared by all of them.
        /// </summary>
        public static int A_Icon;
        public static int Y_Icon;
        public static int X_Icon;
        public static int B_Icon;
        public static int HIGHLIGHT_ICON;


        /// <summary>
        /// Positions are set first so the animated rectangles use the window-based layout. In demo
        /// mode both lists stay empty, every button field stays null and both active mappings end
        /// up null.
        /// </summary>
        public ButtonSlots()
        {
            SetupUIButtonPositions();

            A_Icon = BaseGame.GetBackgroundTextureIndex("greenbutton");
            B_Icon = BaseGame.GetBackgroundTextureIndex("Redbutton");
            X_Icon = BaseGame.GetBackgroundTextureIndex("bluebutton");
            Y_Icon = BaseGame.GetBackgroundTextureIndex("yellowbutton");
            HIGHLIGHT_ICON = BaseGame.GetBackgroundTextureIndex("highlightedbutton");

            AllCombatMappings = new List<SlotMappingBase>();
            
            AllNonCombatMappings = new List<SlotMappingBase>();

            if (!GameStatePlayGame.DemoMode)
            {
                LoadCombatMappings();

                // These indices follow LoadCombatMappings' order: entry 0 (Sword) goes to B, entry
                // 1 (Reflecting mirror) to X and entry 2 (Power sword) to Y. The category fields
                // then take their types so the chooser opens on the matching category.
                Combat_B_Mapping = AllCombatMappings[0];
                Combat_X_Mapping = AllCombatMappings[1];
                Combat_Y_Mapping = AllCombatMappings[2];
          
                combat_b = Combat_B_Mapping.type;
                combat_x = Combat_X_Mapping.type;
                combat_y = Combat_Y_Mapping.type;

          
                LoadNonCombatMappings();
          
                // In the same way, LoadNonCombatMappings adds Fishing Rod, Slingshot and Sickle
                // first, so they go to X, B and Y respectively.
                X_Mapping = AllNonCombatMappings[0];
                B_Mapping = AllNonCombatMappings[1];
                Y_Mapping = AllNonCombatMappings[2];
          
                non_combat_b = B_Mapping.type;
                non_combat_x = X_Mapping.type;
                non_combat_y = Y_Mapping.type;
            }
            // X starts as the selected button in both modes.
            ActiveCombatMapping = Combat_X_Mapping;
            ActiveButton = Buttons.X;
            ActiveNonCombatMapping = X_Mapping;
        }

        /// <summary>
        /// Lazily yields a new pickupable for each non-combat mapping, looked up by the mapping's
        /// name. Each enumeration creates new objects, and combat mappings are not included.
        /// </summary>
        internal IEnumerable<PickupableObject> GetInventoryItems()
        {
            foreach (var item in AllNonCombatMappings)
            {
                var newObj = LootManager.GetNewPickupableBasedOnName(item.Name);
                yield return newObj;
        }
        }

        /// <summary>
        /// Cleans up the current mode's active mapping and also empties the button field named by
        /// ActiveButton, so that button shows as unassigned. In combat mode with no active combat
        /// mapping, control falls to the else branch and the non-combat mapping is deactivated
        /// instead.
        /// </summary>
        internal void DeactivateCurrentActiveMapping()
        {
            if (combatMode && ActiveCombatMapping != null)
            {
                ActiveCombatMapping.CleanUp();
                ActiveCombatMapping = null;
                if (ActiveButton == Buttons.X)
                {
                    Combat_X_Mapping = null;
                }
                if (ActiveButton == Buttons.Y)
                {
                    Combat_Y_Mapping = null;
                }
                if (ActiveButton == Buttons.B)
                {
                    Combat_B_Mapping = null;
                }
            }
            else
            {
                if (ActiveNonCombatMapping != null)
                {
                    ActiveNonCombatMapping.CleanUp();
                    ActiveNonCombatMapping = null;

                    if (ActiveButton == Buttons.X)
                    {
                        X_Mapping = null;
                    }
                    if (ActiveButton == Buttons.Y)
                    {
                        Y_Mapping = null;
                    }
                    if (ActiveButton == Buttons.B)
                    {
                        B_Mapping = null;
                    }
                }
            }
        }

        /// <summary>
        /// The mapping is removed from its master list before deactivation, because
        /// DeactivateCurrentActiveMapping nulls the Active field that Remove reads. List.Remove
        /// with a null or absent item just returns false.
        /// </summary>
        internal void RemoveCurrentActiveMapping()
        {
            if (combatMode)
            {
                AllCombatMappings.Remove(ActiveCombatMapping);
            }
            else
            {
                AllNonCombatMappings.Remove(ActiveNonCombatMapping);
            }
            DeactivateCurrentActiveMapping();
        }

        /// <summary>
        /// Decrements the count of the first non-combat mapping whose associated object has this
        /// unique ID. Returns true once a match is found, whether or not the count ran out; false
        /// means no mapping matched.
        /// </summary>
        internal bool RemoveOneOfItemType(int uniqueID)
        {
            for (int i = 0; i < AllNonCombatMappings.Count; i++)
            {
                if (AllNonCombatMappings[i].associatedObject != null && AllNonCombatMappings[i].associatedObject.UniqueID == uniqueID)
                {
                    AllNonCombatMappings[i].ObjectCount--;
                    // At zero the mapping goes away. If it is the active non-combat mapping in
                    // non-combat mode, the player's action is cleaned up and the shared removal
                    // path runs. Otherwise it is cleaned up if active (as in combat mode),
                    // detached from whichever button holds it, and removed by index.
                    if (AllNonCombatMappings[i].ObjectCount == 0)
                    {
                        if (ActiveNonCombatMapping == AllNonCombatMappings[i] && !combatMode)
                        {
                            GameStatePlayGame.player.ActionComponent.Cleanup();
                            RemoveCurrentActiveMapping();
                        }
                        else 
                        {
                            if (ActiveNonCombatMapping == AllNonCombatMappings[i])
                            {
                                ActiveNonCombatMapping.CleanUp();
                                ActiveNonCombatMapping = null;
                            }
                            if (X_Mapping == AllNonCombatMappings[i])
                            {
                                X_Mapping = null;
                            }
                            else if (Y_Mapping == AllNonCombatMappings[i])
                            {
                                Y_Mapping = null;
                            }
                            else if (B_Mapping == AllNonCombatMappings[i])
                            {
                                B_Mapping = null;
                            }
                            AllNonCombatMappings.RemoveAt(i);
                        }
                    }
                    // Removal by index is followed straight by this return, so the loop never
                    // reads the shifted list.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Places the cluster a fifth of the window in from the bottom-right corner, with buttons
        /// one sixteenth of the window height square. For a 1280×720 window: remoteX 256, remoteY
        /// 144, buttSize 45, centre (1024, 576). X then sits at (979, 576), Y at (1024, 531), B at
        /// (1069, 576) and A at (1024, 621). Integer division truncates each size.
        /// </summary>
        public void SetupUIButtonPositions()
        {
            int remoteX = BaseGame.GameWindowWidth / 5;
            int remoteY = BaseGame.GameWindowHeight / 5;
            int buttSize = BaseGame.GameWindowHeight / 16;

            UI_MiddleX = BaseGame.GameWindowWidth - remoteX;
            UI_MiddleY = BaseGame.GameWindowHeight - remoteY;
            // The static rest rectangles are overwritten too, so every instance shares the latest
            // layout.
            ButtonSlots.UI_X = new Rectangle(UI_MiddleX - buttSize, UI_MiddleY, buttSize, buttSize);
            ButtonSlots.UI_Y = new Rectangle(UI_MiddleX, UI_MiddleY - buttSize, buttSize, buttSize);
            ButtonSlots.UI_B = new Rectangle(UI_MiddleX + buttSize, UI_MiddleY, buttSize, buttSize);
            ButtonSlots.UI_A = new Rectangle(UI_MiddleX, UI_MiddleY + buttSize, buttSize, buttSize);
            DrawUI_X = new Rectangle(UI_MiddleX - buttSize, UI_MiddleY, buttSize, buttSize);
            DrawUI_Y = new Rectangle(UI_MiddleX, UI_MiddleY - buttSize, buttSize, buttSize);
            DrawUI_B = new Rectangle(UI_MiddleX + buttSize, UI_MiddleY, buttSize, buttSize);
        }

        /// <summary>
        /// Fixed combat catalogue whose order the constructor and CombatTestSetup index into. The
        /// numbers go straight to the mapping constructors.
        /// </summary>
        void LoadCombatMappings()
        {
            AllCombatMappings.Add(new SlotMappingMelee("Sword", 5720, 50));
            AllCombatMappings.Add(new SlotMappingGameObject("Reflecting mirror", 5872));
            AllCombatMappings.Add(new SlotMappingMelee("Power sword", 5998, 60));

            AllCombatMappings.Add(new SlotMappingMelee("Poisoned sword", 6000, 55));
           
            AllCombatMappings.Add(new SlotMappingRanged("Short Bow", 5802));
            AllCombatMappings.Add(new SlotMappingRanged("Long Bow", 5804));
            AllCombatMappings.Add(new SlotMappingGameObject("Hair", 5906));
            AllCombatMappings.Add(new SlotMappingMelee("Bleeding sword", 6004, 55));
      
            AllCombatMappings.Add(new SlotMappingGameObject("Smoke Potion", 5678));
            AllCombatMappings.Add(new SlotMappingMelee("Spear", 5762, 80));
            AllCombatMappings.Add(new SlotMappingRanged("Shuriken", 5757));

            AllCombatMappings.Add(new SlotMappingGameObject("Poison Gas Potion", 5715));
            AllCombatMappings.Add(new SlotMappingMelee("Mace", 5786, 50));
        }

        /// <summary>
        /// Exact, case-sensitive name match, searching combat mappings first and then non-combat
        /// ones.
        /// </summary>
        internal bool HasItem(string itemName)
        {
            foreach (var item in AllCombatMappings)
            {
                if (item.Name == itemName)
                {
                    return true;
                }
            }
            foreach (var item in AllNonCombatMappings)
            {
                if (item.Name == itemName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the active non-combat mapping is checked; a matching bottle sitting on another
        /// button does not count.
        /// </summary>
        internal bool Carrying(BottleContent attractedToBottleContent)
        {
            var bottle = ActiveNonCombatMapping as SlotMappingBottle;
            if (bottle != null && bottle.contents == attractedToBottleContent)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every name here matches a branch in TryToAddCustomSlot, so this adds exactly ten
        /// mappings in this order. The constructor's first three indices rely on that order.
        /// </summary>
        void LoadNonCombatMappings()
        {
            TryToAddCustomSlot("Fishing Rod");
            TryToAddCustomSlot("Slingshot");
            TryToAddCustomSlot("Sickle");
            TryToAddCustomSlot("Rainstick");
            TryToAddCustomSlot("Spade");
            TryToAddCustomSlot("Watering Can");
            TryToAddCustomSlot("Lantern");
            TryToAddCustomSlot("Bucket");
            TryToAddCustomSlot("Lute");            
            TryToAddCustomSlot("Glass Jar");
        }

        /// <summary>
        /// Animation step, run once per frame. sizetick is reset to 4 whenever it reaches 0 and
        /// then decremented, so it cycles 3, 2, 1, 0 and size changes happen every fourth call.
        /// Nothing moves once AtMax is set.
        /// </summary>
        internal void Update()
        {
            if (sizetick == 0)
                sizetick = 4;
            sizetick--;

            if (!AtMax)
            {
                if (GoingToMax)
                {
                    // A button animates only when it is displaced from its rest spot, and
                    // PrepChooseSlot's one-pixel nudge is what starts this. From that 1-pixel
                    // offset at speed 6, B passes 60 after ten calls (1 + 60 = 61) and is clamped,
                    // which sets AtMax for the whole cluster.
                    if (DrawUI_B.X > UI_B.X)
                    {
                        DrawUI_B.X += speed;
                        if (DrawUI_B.X > UI_B.X + MOVE_OUT_POS)
                        {
                            DrawUI_B.X = UI_B.X + MOVE_OUT_POS;
                            AtMax = true;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_B.Width += sizegrow;
                            DrawUI_B.Height += sizegrow;
                        }
                    }

                    // X moves left and Y moves up, mirroring B's rightward slide with the same
                    // clamp and growth rules.
                    if (DrawUI_X.X < UI_X.X)
                    {
                        DrawUI_X.X -= speed;
                        if (DrawUI_X.X < UI_X.X - MOVE_OUT_POS)
                        {
                            DrawUI_X.X = UI_X.X - MOVE_OUT_POS;
                            AtMax = true;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_X.Width += sizegrow;
                            DrawUI_X.Height += sizegrow;
                        }
                    }


                    if (DrawUI_Y.Y < UI_Y.Y)
                    {
                        DrawUI_Y.Y -= speed;
                        if (DrawUI_Y.Y < UI_Y.Y - MOVE_OUT_POS)
                        {
                            DrawUI_Y.Y = UI_Y.Y - MOVE_OUT_POS;
                            AtMax = true;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_Y.Width += sizegrow;
                            DrawUI_Y.Height += sizegrow;
                        }
                    }
                }
                else
                {
                    // Closing: each displaced button moves back by speed. On reaching or passing
                    // its rest position it snaps to the rest position and size, which restores the
                    // original size however many grow and shrink steps ran.
                    if (DrawUI_B.X > UI_B.X)
                    {
                        DrawUI_B.X -= speed;
                        if (DrawUI_B.X <= UI_B.X)
                        {
                            DrawUI_B.X = UI_B.X;
                            DrawUI_B.Width = UI_B.Width;
                            DrawUI_B.Height = UI_B.Height;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_B.Width -= sizegrow;
                            DrawUI_B.Height -= sizegrow;
                        }
                    }

                    if (DrawUI_X.X < UI_X.X)
                    {
                        DrawUI_X.X += speed;
                        if (DrawUI_X.X >= UI_X.X)
                        {
                            DrawUI_X.X = UI_X.X;
                            DrawUI_X.Width = UI_X.Width;
                            DrawUI_X.Height = UI_X.Height;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_X.Width -= sizegrow;
                            DrawUI_X.Height -= sizegrow;
                        }
                    }


                    if (DrawUI_Y.Y < UI_Y.Y)
                    {
                        DrawUI_Y.Y += speed;
                        if (DrawUI_Y.Y >= UI_Y.Y)
                        {
                            DrawUI_Y.Y = UI_Y.Y;
                            DrawUI_Y.Width = UI_Y.Width;
                            DrawUI_Y.Height = UI_Y.Height;
                        }
                        else if (sizetick == 0)
                        {
                            DrawUI_Y.Width -= sizegrow;
                            DrawUI_Y.Height -= sizegrow;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates the non-combat mapping for a picked-up item. Custom tool names append a
        /// new custom mapping. Otherwise a mapping whose associated object has the same name is
        /// reused and optionally incremented; failing that, a new throwable mapping is appended.
        /// </summary>
        internal void AddMapping(PickupableObject objToPickup, bool makeActiveSlot, bool incrementExisting)
        {
            if (DetectCustomSlot(objToPickup))
            {
                if (makeActiveSlot)
                {
                    MakeActiveSlot(AllNonCombatMappings.Last());
                }
                return;
            }

            // The match is by associated object name, so mappings without an associated object
            // never match here.
            foreach (var mapItem in AllNonCombatMappings)
            {
                if (mapItem.associatedObject != null && mapItem.associatedObject.Name == objToPickup.Name)
                {
                    System.Diagnostics.Trace.WriteLine(mapItem.associatedObject.Name + " detected");
                    if (incrementExisting)
                    {
                        mapItem.IncrementObjectCount();
                        System.Diagnostics.Trace.WriteLine(mapItem.associatedObject.Name + " added to existing.  Count now " + mapItem.ObjectCount);
                    }
                    if (makeActiveSlot)
                    {
                       MakeActiveSlot(mapItem);
                    }
                    return;
                }
            }
            System.Diagnostics.Trace.WriteLine(objToPickup.Name + " new slot added");
            SlotMappingThrowable mapping = new SlotMappingThrowable(objToPickup);
            AllNonCombatMappings.Add(mapping);
            if (makeActiveSlot)
            {
                MakeActiveSlot(AllNonCombatMappings.Last());
            }
        }

        /// <summary>
        /// Activates the mapping and puts it on the button whose category equals its type, checking
        /// X, then Y, then B. If none matches, it goes on X and X's category switches to the
        /// mapping's type. In the matching branches the category reassignment leaves the value
        /// unchanged.
        /// </summary>
        void MakeActiveSlot(SlotMappingBase slot)
        {
            ActiveNonCombatMapping = slot;
            ActivateMapping(ActiveNonCombatMapping);
            if (non_combat_x == ActiveNonCombatMapping.type)
            {
                X_Mapping = ActiveNonCombatMapping;
                ActiveButton = Buttons.X;
                non_combat_x = X_Mapping.type;
            }
            else if (non_combat_y == ActiveNonCombatMapping.type)
            {
                Y_Mapping = ActiveNonCombatMapping;
                ActiveButton = Buttons.Y;
                non_combat_y = Y_Mapping.type;
            }
            else if (non_combat_b == ActiveNonCombatMapping.type)
            {
                B_Mapping = ActiveNonCombatMapping;
                ActiveButton = Buttons.B;
                non_combat_b = B_Mapping.type;
            }
            else
            {
                X_Mapping = ActiveNonCombatMapping;
                ActiveButton = Buttons.X;
                non_combat_x = X_Mapping.type;
            }
        }

        /// <summary>
        /// Detects a custom item by whether TryToAddCustomSlot grew the list. A name with no branch
        /// leaves the count unchanged and returns false.
        /// </summary>
        private bool DetectCustomSlot(PickupableObject objToPickup)
        {
            int count = AllNonCombatMappings.Count;
            TryToAddCustomSlot(objToPickup.Name);
            return (count != AllNonCombatMappings.Count);
        }

        /// <summary>
        /// Maps known names to their specialised mapping types; unknown names add nothing. Each
        /// call with a known name appends a new mapping, even if one with that name already exists.
        /// </summary>
        public void TryToAddCustomSlot(string name)
        {            
            if (name == "Glass Jar")
            {
                AllNonCombatMappings.Add(new SlotMappingBottle("Glass Jar", 329, true));
                // Indexing Count-1 reaches the jar just added.
                AllNonCombatMappings[AllNonCombatMappings.Count-1].UseExpandedSprite = false;
            }
            else if (name == "Lantern")
            {
                AllNonCombatMappings.Add(new SlotMappingLight("Lantern", 25153, 1000, Color.Yellow));
                // globalLantern keeps the most recently added lantern, replacing any earlier one.
                globalLantern = AllNonCombatMappings.Last() as SlotMappingLight;
            }
            else if (name == "Spade")
            {
                AllNonCombatMappings.Add(new SlotMappingTool("Spade", 25155, SlotMappingTool.ToolType.Digger));
            }
            else if (name == "Lute")
            {
                AllNonCombatMappings.Add(new SlotMappingInstrument("Lute", 25133));
            }
            else if (name == "Slingshot")
            {
                AllNonCombatMappings.Add(new SlotMappingNonCombatRanged("Slingshot", 25154));
            }
            else if (name == "Fishing Rod")
            {
                AllNonCombatMappings.Add(new SlotMappingFishingRod("Fishing Rod", 25152));
            }
            else if (name == "Bucket")
            {
                AllNonCombatMappings.Add(new SlotMappingBottle("Bucket", 29221,false));
            }
            else if (name == "Watering Can")
            {
                AllNonCombatMappings.Add(new SlotMappingTool("Watering Can", 25104, SlotMappingTool.ToolType.Waterer));
            }
            else if (name == "Sickle")
            {
                AllNonCombatMappings.Add(new SlotMappingTool("Sickle", 25134, SlotMappingTool.ToolType.PlantGather));
            }
            else if (name == "Rainstick")
            {
                AllNonCombatMappings.Add(new SlotMappingGameObject("Rainstick", 25091));
            }
        }

        /// <summary>
        /// Switches modes and reselects ActiveButton as the button holding that mode's active
        /// mapping, checked in the order B, X, Y. If none matches, ActiveButton keeps its value,
        /// and a null active mapping matches the first null button field. Demo mode ignores the
        /// call.
        /// </summary>
        internal void SetCombatMode(bool newMode)
        {
            if (GameStatePlayGame.DemoMode)
            {
                return;
            }
            combatMode = newMode;

            if (combatMode)
            {
                if (ActiveCombatMapping == Combat_B_Mapping)
                {
                    ActiveButton = Buttons.B;
                }
                else if (ActiveCombatMapping == Combat_X_Mapping)
                {
                    ActiveButton = Buttons.X;
                }
                else if (ActiveCombatMapping == Combat_Y_Mapping)
                {
                    ActiveButton = Buttons.Y;
                }
            }
            else
            {
                if (ActiveNonCombatMapping == B_Mapping)
                {
                    ActiveButton = Buttons.B;
                }
                else if (ActiveNonCombatMapping == X_Mapping)
                {
                    ActiveButton = Buttons.X;
                }
                else if (ActiveNonCombatMapping == Y_Mapping)
                {
                    ActiveButton = Buttons.Y;
                }
            }
        }

        /// <summary>
        /// Selects a face button. Pressing the already-selected button with toggling allowed puts
        /// the mapping away and leaves no button selected. Otherwise the old mapping is cleaned up
        /// and the button's mapping becomes active; only the non-combat path runs ActivateMapping.
        /// The selecting path also resets GoingToMax and AtMax so an opened button slides back.
        /// </summary>
        internal void ActivateSlot(Buttons button, bool CanToggleOnOff)
        {
            if (ActiveButton != button)
            {
                // The tick plays only when the selection changes. Reselecting the same button
                // without toggling is silent but still cleans up and re-activates the mapping.
                SoundManager.PlaySound("UITick");
            }
            else if (CanToggleOnOff)
            {
                if (combatMode && ActiveCombatMapping != null)
                {
                    ActiveCombatMapping.CleanUp();
                    ActiveCombatMapping = null;
                }
                else
                {
                    if (ActiveNonCombatMapping != null)
                    {
                        ActiveNonCombatMapping.CleanUp();
                        ActiveNonCombatMapping = null;
                    }
                }
                // RightShoulder marks 'no button selected', and the action hint is cancelled.
                ActiveButton = Buttons.RightShoulder;
                StartControlActionDisplay = -1;
                return;
            }
            ActiveButton = button;
            if (combatMode)
            {
                if (ActiveCombatMapping != null)
                {
                    ActiveCombatMapping.CleanUp();
                }
                if (button == Buttons.B)
                {
                    ActiveCombatMapping = Combat_B_Mapping;
                }
                else if (button == Buttons.X)
                {
                    ActiveCombatMapping = Combat_X_Mapping;
                }
                else if (button == Buttons.Y)
                {
                    ActiveCombatMapping = Combat_Y_Mapping;
                }
            }
            else
            {
                if (ActiveNonCombatMapping != null)
                {
                    ActiveNonCombatMapping.CleanUp();
                }
                if (button == Buttons.B)
                {
                    ActiveNonCombatMapping = B_Mapping;
                }
                else if (button == Buttons.X)
                {
                    ActiveNonCombatMapping = X_Mapping;
                }
                else if (button == Buttons.Y)
                {
                    ActiveNonCombatMapping = Y_Mapping;
                }

                if (ActiveNonCombatMapping != null)
                {
                    ActivateMapping(ActiveNonCombatMapping);
                }
            }
            GoingToMax = false;
            AtMax = false;

        }

        /// <summary>
        /// Activates the mapping for the player and caches its trigger and bumper action labels for
        /// DrawActionIcons. When either label is non-empty the hint timer starts at the current
        /// game time; otherwise the hint is switched off. The Contains test only writes to the
        /// console.
        /// </summary>
        private void ActivateMapping(SlotMappingBase mappingToActivate)
        {
            Trace.WriteLine(mappingToActivate.Name + " activated");
            mappingToActivate.Activate(GameStatePlayGame.player);
            if (!AllNonCombatMappings.Contains(mappingToActivate))
            {
                Console.WriteLine("What's happening??!!");
            }
            CurrentRTAction = mappingToActivate.GetRightTriggerAction();
            CurrentRBAction = mappingToActivate.GetRightBumperAction();
            if (CurrentRBAction != "" || CurrentRTAction != "")
            {
                StartControlActionDisplay = BaseGame.gametime.TotalGameTime.TotalSeconds;
            }
            else
            {
                StartControlActionDisplay = -1;
            }
        }

        /// <summary>
        /// Per-frame handler while a button's chooser is open. D-pad, arrow, WASD, mouse click and
        /// scroll inputs move one step per press. When both the held button and the key are up, the
        /// highlighted choice is committed and true is returned. Otherwise the ring grows and false
        /// keeps the chooser open.
        /// </summary>
        internal bool UpdateChoosingSlot(Buttons button, Keys key, bool ignoreBButton)
        {
            if (BaseGame.WasButtonPressed(Buttons.DPadLeft) || BaseGame.WasKeyPressed(Keys.Left) || BaseGame.WasKeyPressed(Keys.A) || BaseGame.mouseInput.mouseLeftClickedOnScreen)
            {
                ChangeSlotLeft();
            }
            if (BaseGame.WasButtonPressed(Buttons.DPadRight) || BaseGame.WasKeyPressed(Keys.Right) || BaseGame.WasKeyPressed(Keys.D) || BaseGame.mouseInput.mouseRightClickedOnScreen)
            {
                ChangeSlotRight();
            }
            
            if (BaseGame.WasButtonPressed(Buttons.DPadUp) || BaseGame.WasKeyPressed(Keys.Up) || BaseGame.WasKeyPressed(Keys.W) || BaseGame.mouseInput.GetScrollWheelDifference() > 0)
            {
                ChangeCategoryUp(button);
            }

            if (BaseGame.WasButtonPressed(Buttons.DPadDown) || BaseGame.WasKeyPressed(Keys.Down) || BaseGame.WasKeyPressed(Keys.S) || BaseGame.mouseInput.GetScrollWheelDifference() < 0)
            {
                ChangeCategoryDown(button);
            }

            // The else-if chain handles one stick direction per frame, with horizontal checked
            // first, so a diagonal position only changes the slot. The hold timer applies to all
            // four directions.
            if (BaseGame.currentGamePadState.ThumbSticks.Left.X < -MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                if (holdingMoveStart == -1 || BaseGame.gametime.TotalGameTime.TotalSeconds > holdingMoveStart + HOLD_TICK)
                {
                    holdingMoveStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    ChangeSlotLeft();
                }
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Left.X > MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                if (holdingMoveStart == -1 || BaseGame.gametime.TotalGameTime.TotalSeconds > holdingMoveStart + HOLD_TICK)
                {
                    holdingMoveStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    ChangeSlotRight();
                }
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Left.Y < -MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                if (holdingMoveStart == -1 || BaseGame.gametime.TotalGameTime.TotalSeconds > holdingMoveStart + HOLD_TICK)
                {
                    holdingMoveStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    ChangeCategoryUp(button);
                }
            }
            else if (BaseGame.currentGamePadState.ThumbSticks.Left.Y > MINIMUM_THUMBSTICK_SENSITIVITY)
            {
                if (holdingMoveStart == -1 || BaseGame.gametime.TotalGameTime.TotalSeconds > holdingMoveStart + HOLD_TICK)
                {
                    holdingMoveStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    ChangeCategoryDown(button);
                }
            }
            // The index check covers an empty list (index -1, or 0 with Count 0) and any index
            // beyond the list, passing null in those cases, which SetNewMapping ignores.
            if (BaseGame.currentGamePadState.IsButtonUp(button) && BaseGame.IsKeyUp(key))
            {                
                SetNewMapping(button, (currentSlotIdx >= 0 && mappingsToChooseFrom.Count > currentSlotIdx) ? mappingsToChooseFrom[currentSlotIdx] : null);
                return true;
            }
            if (ChooseSlotRadius < ButtonSlots.MAX_RADIUS)
            {
                ChooseSlotRadius += 4;
            }
            return false;
        }

        /// <summary>
        /// Returns the first non-combat mapping with exactly this name, or null; combat mappings
        /// are not searched.
        /// </summary>
        internal SlotMappingBase GetMapping(String name)
        {
            foreach (var mapping in AllNonCombatMappings)
            {
                if (mapping.Name == name)
                {
                    return mapping;
                }
            }
            return null;
        }

        /// <summary>
        /// Lazily yields non-combat bottle mappings whose contents are not EMPTY, in list order.
        /// </summary>
        internal IEnumerable<SlotMappingBottle> GetFilledBottles()
        {
            for (int i = 0; i < AllNonCombatMappings.Count; i++)
            {
                if (AllNonCombatMappings[i] is SlotMappingBottle)
                {
                    var bottle = AllNonCombatMappings[i] as SlotMappingBottle;
                    if (bottle.contents != BottleContent.EMPTY)
                    {
                        yield return bottle;
                    }
                }
            }
        }

        /// <summary>
        /// Prefers an empty bottle that is already at hand: first the active mapping, then the X, Y
        /// and B mappings, then the first empty bottle in list order. Returns null when there is
        /// none.
        /// </summary>
        internal SlotMappingBottle GetEmptyBottle()
        {
            if (ActiveNonCombatMapping is SlotMappingBottle)
            {
                var activeBottle = ActiveNonCombatMapping as SlotMappingBottle;
                if (activeBottle.contents == BottleContent.EMPTY)
                {
                    return activeBottle;
                }
            }
            if (X_Mapping is SlotMappingBottle)
            {
                var bottleX = X_Mapping as SlotMappingBottle;
                if (bottleX.contents == BottleContent.EMPTY)
                {
                    return bottleX;
                }
            }
            if (Y_Mapping is SlotMappingBottle)
            {
                var bottleY = Y_Mapping as SlotMappingBottle;
                if (bottleY.contents == BottleContent.EMPTY)
                {
                    return bottleY;
                }
            }
            if (B_Mapping is SlotMappingBottle)
            {
                var bottleB = B_Mapping as SlotMappingBottle;
                if (bottleB.contents == BottleContent.EMPTY)
                {
                    return bottleB;
                }
            }
            for (int i = 0; i < AllNonCombatMappings.Count; i++)
            {
                if (AllNonCombatMappings[i] is SlotMappingBottle)
                {
                    var bottle = AllNonCombatMappings[i] as SlotMappingBottle;
                    if (bottle.contents == BottleContent.EMPTY)
                    {
                        return bottle;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Down steps the button's category by +1 and Up by -1, then rebuilds the chooser for the
        /// new category.
        /// </summary>
        private void ChangeCategoryDown(Buttons button)
        {
            ChangeButtonByAmount(button, 1);
            PrepChooseSlot(button);
        }

        private void ChangeCategoryUp(Buttons button)
        {
            ChangeButtonByAmount(button, -1);
            PrepChooseSlot(button);
        }

        /// <summary>
        /// Only the category of the given button in the current mode changes. The button's assigned
        /// mapping stays as it is until a choice is committed.
        /// </summary>
        void ChangeButtonByAmount(Buttons button, int amount)
        {
            if (combatMode)
            {
                if (button == Buttons.B)
                {
                    combat_b = AdjustCategory(combat_b, amount);
                }
                if (button == Buttons.X)
                {
                    combat_x = AdjustCategory(combat_x, amount);
                }
                if (button == Buttons.Y)
                {
                    combat_y = AdjustCategory(combat_y, amount);
                }
            }
            else
            {
                if (button == Buttons.B)
                {
                    non_combat_b = AdjustCategory(non_combat_b, amount);
                }
                if (button == Buttons.X)
                {
                    non_combat_x = AdjustCategory(non_combat_x, amount);
                }
                if (button == Buttons.Y)
                {
                    non_combat_y = AdjustCategory(non_combat_y, amount);
                }
            }
            SoundManager.PlaySound("UITick");
        }

        /// <summary>
        /// Steps an AbilityType by its underlying integer value and wraps. In non-combat mode a
        /// result of 3 becomes Container. Below 0 gives Container, and 7 or more gives Melee in
        /// combat or Throwable otherwise. For example, stepping up from 2 in combat lands on 4.
        /// </summary>
        private AbilityType AdjustCategory(AbilityType currentAbilityType, int amount)
        {
            int result = ((int)currentAbilityType + amount);
            // skip Class 3 in combat mode but not in non combat mode
            if (result == 3)
            {
                if (combatMode)
                {
                    result += 1;
                }
                else
                {
                    return AbilityType.Container;
                }
            }
            
            if (result < 0)
            {
                return AbilityType.Container;
            }
            if (result >= 7)
            {
                if (combatMode)
                {
                    return AbilityType.Melee;
                }
                else
                {
                    return AbilityType.Throwable;
                }
            }            
            return (AbilityType)result;
        }

        /// <summary>
        /// The face button of a gamepad hotbar slot, as Keybindings binds them: HOTBAR_1 X,
        /// HOTBAR_2 Y, HOTBAR_3 B.
        /// </summary>
        internal static Buttons HotbarButton(MappingLookup lookup)
        {
            // Any lookup other than HOTBAR_2 and HOTBAR_3 resolves to X, including HOTBAR_4 to
            // HOTBAR_10.
            return lookup == MappingLookup.HOTBAR_2 ? Buttons.Y : lookup == MappingLookup.HOTBAR_3 ? Buttons.B : Buttons.X;
        }

        /// <summary>
        /// These hotbar-key overloads route through HotbarButton to the face-button versions.
        /// </summary>
        public void SetNewMapping(MappingLookup lookup, SlotMappingBase slotToMap)
        {
            SetNewMapping(HotbarButton(lookup), slotToMap);
        }

        internal void ActivateSlot(MappingLookup lookup, bool CanToggleOnOff)
        {
            ActivateSlot(HotbarButton(lookup), CanToggleOnOff);
        }

        /// <summary>
        /// Assigns a mapping to the button in the current mode and selects it without toggling. A
        /// null mapping is ignored, so the button keeps its previous mapping. A button other than
        /// B, X or Y assigns nothing, but ActivateSlot still runs for it.
        /// </summary>
        public void SetNewMapping(Buttons button, SlotMappingBase slotToMap)
        {
            if (slotToMap == null)
            {
                return;
            }
            if (combatMode)
            {
                if (button == Buttons.B)
                {
                    Combat_B_Mapping = slotToMap;
                }
                else if (button == Buttons.X)
                {
                    Combat_X_Mapping = slotToMap;
                }
                else if (button == Buttons.Y)
                {
                    Combat_Y_Mapping = slotToMap;
                }
            }
            else
            {
                if (button == Buttons.B)
                {
                    B_Mapping = slotToMap;
                }
                else if (button == Buttons.X)
                {
                    X_Mapping = slotToMap;
                }
                else if (button == Buttons.Y)
                {
                    Y_Mapping = slotToMap;
                }
            }
            ActivateSlot(button, false);
        }

        /// <summary>
        /// Wraps to 0 past the end. With an empty list Count - 1 is -1, so the index becomes 0,
        /// which UpdateChoosingSlot's range check then rejects.
        /// </summary>
        void ChangeSlotRight()
        {
            if (currentSlotIdx < mappingsToChooseFrom.Count - 1)
            {
                currentSlotIdx++;
            }
            else
            {
                currentSlotIdx = 0;
            }
            SoundManager.PlaySound("UITick");            
            slotRotationOffset += 30;
        }

        /// <summary>
        /// Wraps to the last entry below 0; with an empty list that gives -1.
        /// </summary>
        void ChangeSlotLeft()
        {
            if (currentSlotIdx > 0)
            {
                currentSlotIdx--;
            }
            else
            {
                currentSlotIdx = mappingsToChooseFrom.Count - 1;
            }
            SoundManager.PlaySound("UITick");
            slotRotationOffset -= 30;            
        }

        /// <summary>
        /// Draws the three face buttons at their animated rectangles: the mapping's own icon when
        /// one is assigned, the bare coloured backing otherwise. The button whose chooser is fully
        /// open (AtMax) is skipped because DrawChoosingSlot draws in its place. For keyboard and
        /// mouse players, digit labels 1, 2 and 3 appear over X, Y and B, matching HotbarButton's
        /// order.
        /// </summary>
        public void DrawActionIcons(BaseGame game, Buttons choosingSlot = Buttons.RightShoulder)
        {
            SlotMappingBase activeGame = combatMode ? Combat_A_Mapping : A_Mapping;

            // draw green "A" backing
            if (combatMode)
            {
                // The A value set in activeGame above is replaced before any use; only the A
                // backing itself is drawn, and only in combat mode.
                game.DrawBackgroundTexture(A_Icon, ButtonSlots.UI_A, Color.White);
            }

            if (choosingSlot != Buttons.B || !AtMax)
            {
                activeGame = combatMode ? Combat_B_Mapping : B_Mapping;
                if (activeGame != null)
                {
                    // The last argument tells the icon whether it is the selected button.
                    activeGame.DrawIcon(game, ButtonSlots.B_Icon, DrawUI_B, ActiveButton == Buttons.B);
                }
                else
                {
                    game.DrawBackgroundTexture(ButtonSlots.B_Icon, DrawUI_B, Color.White);
                }
                if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                {
                    game.DrawOutlinedString("3", new Vector2(DrawUI_B.Center.X, DrawUI_B.Y - 10), Color.Black, Color.White, true);
                }
            }
            if (choosingSlot != Buttons.X || !AtMax)
            {
                activeGame = combatMode ? Combat_X_Mapping : X_Mapping;
                if (activeGame != null)
                {
                    activeGame.DrawIcon(game, ButtonSlots.X_Icon, DrawUI_X, ActiveButton == Buttons.X);
                }
                else
                {
                    game.DrawBackgroundTexture(ButtonSlots.X_Icon, DrawUI_X, Color.White);
                }
                if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                {
                    game.DrawOutlinedString("1", new Vector2(DrawUI_X.Center.X, DrawUI_X.Y - 10), Color.Black, Color.White, true);
                }
            }

            if (choosingSlot != Buttons.Y || !AtMax)
            {
                activeGame = combatMode ? Combat_Y_Mapping : Y_Mapping;
                if (activeGame != null)
                {
                    activeGame.DrawIcon(game, ButtonSlots.Y_Icon, DrawUI_Y, ActiveButton == Buttons.Y);
                }
                else
                {
                    game.DrawBackgroundTexture(ButtonSlots.Y_Icon, DrawUI_Y, Color.White);
                }
                if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                {
                    game.DrawOutlinedString("2", new Vector2(DrawUI_Y.Center.X, DrawUI_Y.Y - 10), Color.Black, Color.White, true);
                }
            }
            // The action hint shows only while no chooser is open, for CONTROL_ACTION_TIME seconds
            // after ActivateMapping. The return here ends the draw, since the hint is its last
            // part.
            if (StartControlActionDisplay != -1 && choosingSlot == Buttons.RightShoulder)
            {
                if (StartControlActionDisplay + CONTROL_ACTION_TIME < BaseGame.gametime.TotalGameTime.TotalSeconds)
                {
                    StartControlActionDisplay = -1;
                    return;
                }
                float alpha = 1.0f;
                // Fully opaque for 8 seconds, then a linear fade over 2. At 9 seconds elapsed,
                // alpha is (2 - (9 - 8)) / 2 = 0.5, reaching 0 at 10.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartControlActionDisplay > FADE_ACTION_TIME_START)
                {
                    alpha = (float)((ButtonSlots.FADE_ACTION_TIME - ((BaseGame.gametime.TotalGameTime.TotalSeconds - StartControlActionDisplay) - ButtonSlots.FADE_ACTION_TIME_START)) / ButtonSlots.FADE_ACTION_TIME);
                }
                int pos = ButtonSlots.UI_A.Y - 130;

                if (CurrentRTAction != "")
                {
                    if (BaseGame.LastUsedController && !GameStatePlayGame.MouseOverride)
                    {
                        game.DrawSprite(BaseGame.allSprites.sprites[9], new Vector2(ButtonSlots.UI_A.X, pos), Color.White * alpha);
                    }
                    else
                    {
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25120), new Vector2(ButtonSlots.UI_A.X, pos), Color.White * alpha);
                    }
                    game.DrawOutlinedString(CurrentRTAction, new Vector2(ButtonSlots.UI_A.Right + 10, pos + 5), Color.White * alpha, Color.Black * alpha);
                    pos -= 25;
                }
                // The bumper line needs an active non-combat mapping. That mapping supplies either
                // the shoulder glyph (a Q label on keyboard) or its own control text.
                if (CurrentRBAction != "" && ActiveNonCombatMapping != null)
                {
                    if (ActiveNonCombatMapping.UsesRightShoulder())
                    {
                        if (!BaseGame.LastUsedController || GameStatePlayGame.MouseOverride)
                        {
                            game.DrawOutlinedString("Q", new Vector2(ButtonSlots.UI_A.X + 15, pos + 15), Color.Black, Color.White, true);
                        }
                        else
                        {
                            game.DrawSprite(BaseGame.allSprites.sprites[10], new Vector2(ButtonSlots.UI_A.X, pos), Color.White * alpha);
                        }
                    }
                    else
                    {
                        game.DrawOutlinedString(ActiveNonCombatMapping.GetRBControl(), new Vector2(ButtonSlots.UI_A.X - 30, pos + 5), Color.White * alpha, Color.Black * alpha);
                    }
                    game.DrawOutlinedString(CurrentRBAction, new Vector2(ButtonSlots.UI_A.Right + 10, pos + 5), Color.White * alpha, Color.Black * alpha);
                }
            }
        }

        /// <summary>
        /// Game time the hint started, or -1 when none is showing. The timing constants below are
        /// in seconds: shown for 10, fading from 8 over 2.
        /// </summary>
        double StartControlActionDisplay = -1;
        static double CONTROL_ACTION_TIME = 10;
        static double FADE_ACTION_TIME_START = 8;
        static double FADE_ACTION_TIME = 2.0;
        public string CurrentRTAction = "";
        public string CurrentRBAction = "";
        /// <summary>
        /// Opens the chooser for a button. It resets the radius and spin, sets GoingToMax, and
        /// nudges that button's rectangle one pixel outward so Update's displacement checks start
        /// sliding it. Then it rebuilds the candidate list and puts the highlight on the button's
        /// current mapping.
        /// </summary>
        internal void PrepChooseSlot(Buttons button)
        {
            ChooseSlotRadius = ButtonSlots.DEFAULT_RADIUS;
            slotRotationOffset = 0;
            GoingToMax = true;
            if (button == Buttons.B)
            {
                DrawUI_B.X += 1;
            }
            else if (button == Buttons.X)
            {
                DrawUI_X.X -= 1;
            }
            else if (button == Buttons.Y)
            {
                DrawUI_Y.Y -= 1;
            }
            mappingsToChooseFrom = GetMappingsToDraw(button);
            GetExistingSlot(button);
        }

        /// <summary>
        /// Draws the chooser ring once the slide-out has finished: up to MAX_COUNT_FOR_CHOICE
        /// positions around the cluster centre, with the highlighted choice enlarged and opaque.
        /// Each call also eases slotRotationOffset toward zero. It must run every frame for the
        /// spin to settle and for the description box, which waits for zero, to appear.
        /// </summary>
        public void DrawChoosingSlot(BaseGame game, Buttons button)
        {
            if (!AtMax)
            {
                return;
            }

            int slotRotation = GetSlotRotationStart(button) + slotRotationOffset;
            if (slotRotationOffset > 0)
            {
                // Easing steps: from +30 the offset goes 30 - (1 + 1) * 2 = 26, then 26 - 2 = 24,
                // and so on; from -30 it goes -30 + 4 = -26. Integer division makes the step
                // larger the further the offset is from zero, and overshoot is clamped to 0.
                slotRotationOffset -= ((1 + slotRotationOffset / 30) * 2);
                if (slotRotationOffset < 0)
                {
                    slotRotationOffset = 0;
                }
            }
            else if (slotRotationOffset < 0)
            {
                slotRotationOffset += ((-1 + slotRotationOffset / 30) * -2);
                if (slotRotationOffset > 0)
                {
                    slotRotationOffset = 0;
                }
            }

            string objectDescription = "";
            Vector2 descriptionTextPos = new Vector2();
            for (int count = 0; count < MAX_COUNT_FOR_CHOICE; count++)
            {
                // Position 6 shows currentSlotIdx. Lists longer than twelve wrap in both
                // directions; shorter lists wrap only partly, so each item is shown once. With 5
                // items and index 0, position 5 gives -1, which becomes 4, while position 4 gives
                // -2, fails -2 > -2 and is left undrawn.
                int actualItem = count + currentSlotIdx - 6;
                if (mappingsToChooseFrom.Count > MAX_COUNT_FOR_CHOICE)
                {
                    if (actualItem < 0)
                    {
                        actualItem += mappingsToChooseFrom.Count;
                    }
                    else if (actualItem >= mappingsToChooseFrom.Count)
                    {
                        actualItem -= mappingsToChooseFrom.Count;
                    }
                }
                else if (currentSlotIdx < mappingsToChooseFrom.Count / 2 && actualItem < 0 && actualItem > -mappingsToChooseFrom.Count / 2)
                {
                    actualItem += mappingsToChooseFrom.Count;
                }
                else if (currentSlotIdx > mappingsToChooseFrom.Count / 2 && actualItem >= mappingsToChooseFrom.Count && actualItem < mappingsToChooseFrom.Count + mappingsToChooseFrom.Count / 2)
                {
                    actualItem -= mappingsToChooseFrom.Count;
                }

                if (actualItem >= 0 && actualItem < mappingsToChooseFrom.Count)
                {
                    // Each position is 30 further round the ring from the button's starting angle
                    // plus the spin offset, at the current growing radius.
                    Vector2 pos = VectorMath.GetPositionOnCircle(new Vector2(ButtonSlots.UI_MiddleX, ButtonSlots.UI_MiddleY), slotRotation + (count * 30), ChooseSlotRadius);
                    Rectangle rect = new Rectangle((int)pos.X, (int)pos.Y, 30, 30);
                    float alpha = 0.6f;

                    if (currentSlotIdx == actualItem)
                    {
                        rect.X -= 5;
                        rect.Y -= 8;
                        rect.Width = 45;
                        rect.Height = 45;
                        alpha = 1.0f;
                    }

                    // Position 0 is never drawn, so the ring has one empty position.
                    if (count != 0)
                    {
                        game.DrawBackgroundTexture(GetSlotSprite(button), rect, Color.White * alpha);
                        game.DrawSprite(mappingsToChooseFrom[actualItem].GetSprite(), rect, Color.White * alpha);
                    }

                    if (currentSlotIdx == actualItem)  // highlight
                    {
                        game.DrawRectOutline(Color.Black, rect, 1f);

                        objectDescription = mappingsToChooseFrom[actualItem].Name;
                        // Throwables add the player's inventory count when it is above one, so the
                        // label reads as the name followed by " X 3" for three.
                        if (mappingsToChooseFrom[actualItem] is SlotMappingThrowable)
                        {
                            if (mappingsToChooseFrom[actualItem].associatedObject != null)
                            {
                                int count2 = GameStatePlayGame.player.Inventory.GetItemIDCount(mappingsToChooseFrom[actualItem].associatedObject.UniqueID);
                                if (count2 > 1)
                                {
                                    objectDescription += " X " + count2;
                                }
                            }
                        }
                        descriptionTextPos = new Vector2(pos.X + 10, pos.Y + 50);

                        Rectangle leftChevron = new Rectangle(0, 0, 16, 16);
                        Rectangle rightChevron = new Rectangle(0, 0, 16, 16);
                        int chevronOffset = leftChevron.Width / 2;

                        // Chevrons mark the two directions of travel around the ring, and their
                        // placement depends on which button the ring belongs to. Any other button
                        // leaves them at the screen origin.
                        switch (button)
                        {
                            case Buttons.X:
                                leftChevron.X = rect.Center.X - chevronOffset;
                                leftChevron.Y = rect.Top - chevronOffset;
                                rightChevron.X = rect.Center.X - chevronOffset;
                                rightChevron.Y = rect.Bottom - chevronOffset;
                                break;
                            case Buttons.Y:
                                leftChevron.X = rect.Right - chevronOffset;
                                leftChevron.Y = rect.Center.Y - chevronOffset;
                                rightChevron.X = rect.Left - chevronOffset;
                                rightChevron.Y = rect.Center.Y - chevronOffset;
                                break;
                            case Buttons.B:
                                leftChevron.X = rect.Center.X - chevronOffset;
                                leftChevron.Y = rect.Bottom - chevronOffset;
                                rightChevron.X = rect.Center.X - chevronOffset;
                                rightChevron.Y = rect.Top - chevronOffset;
                                break;
                        }
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25121), leftChevron, Color.White * 0.5f);
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25122), rightChevron, Color.White * 0.5f);
                    }
                }
            }
            // The name and category box is drawn only once the spin settles, just right of the
            // cluster centre. Its width is the wider of the name and category text plus 16, and an
            // empty name draws the category in red.
            if (slotRotationOffset == 0)
            {
                descriptionTextPos.X = ButtonSlots.UI_MiddleX + 25;
                descriptionTextPos.Y = ButtonSlots.UI_MiddleY;

                Vector2 descriptionPointSize = GlobalFonts.GUIFont.MeasureString(objectDescription);
                Vector2 CurrentCategorySize = GlobalFonts.GUIFont.MeasureString(CurrentCategory);
                if (CurrentCategorySize.X > descriptionPointSize.X)
                {
                    descriptionPointSize.X = CurrentCategorySize.X;
                }
                if (objectDescription == "")
                {
                    descriptionPointSize.Y = CurrentCategorySize.Y;
                }
        
                int xVal = (int)(descriptionTextPos.X - descriptionPointSize.X / 2) - 8;
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25123), new Rectangle((int)(xVal + descriptionPointSize.X / 2 + 8), (int)(descriptionTextPos.Y - 24), 16, 16), Color.White * 0.5f);
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(25124), new Rectangle((int)(xVal + descriptionPointSize.X / 2 + 8), (int)(descriptionTextPos.Y + 40), 16, 16), Color.White * 0.5f);

                game.DrawColoredRectangle(new Rectangle(xVal, (int)(descriptionTextPos.Y - 10), (int)descriptionPointSize.X + 16, (int)(descriptionPointSize.Y * 2.5)), Color.Black * 0.8f);
                game.DrawString(objectDescription, descriptionTextPos, Color.White, true); // Name display
                game.DrawString(CurrentCategory, new Vector2(xVal + 8, descriptionTextPos.Y + 20), (objectDescription == "") ? Color.Red : Color.Gold);
            }
        }

        /// <summary>
        /// Checks only the current mode's master list, although the chooser itself draws from both
        /// lists.
        /// </summary>
        internal bool HasItemsToChoose()
        {
            if (!combatMode)
            {
                return AllNonCombatMappings.Count > 0;
            }
            else
            {
                return AllCombatMappings.Count > 0;
            }
        }

        /// <summary>
        /// Collects every mapping from both master lists, regardless of mode, whose type equals the
        /// button's category in the current mode; non-combat entries come first. A button other
        /// than B, X or Y searches for Melee.
        /// </summary>
        List<SlotMappingBase> GetMappingsToDraw(Buttons button)
        {
            List<SlotMappingBase> returnList = new List<SlotMappingBase>();
            List<SlotMappingBase> combatMapToChooseFrom = null;
            AbilityType typeToFind = AbilityType.Melee;

            if (combatMode)
            {
                switch (button)
                {
                    case Buttons.B:
                        typeToFind = combat_b;
                        break;
                    case Buttons.X:
                        typeToFind = combat_x;
                        break;
                    case Buttons.Y:
                        typeToFind = combat_y;
                        break;
                }
            }
            else
            {
                switch (button)
                {
                    case Buttons.B:
                        typeToFind = non_combat_b;
                        break;
                    case Buttons.X:
                        typeToFind = non_combat_x;
                        break;
                    case Buttons.Y:
                        typeToFind = non_combat_y;
                        break;
                }
            }
            combatMapToChooseFrom = AllNonCombatMappings;
            
            CurrentCategory = typeToFind.ToString();
            if (combatMapToChooseFrom != null)
            {
                for (int i = 0; i < combatMapToChooseFrom.Count; i++)
                {
                    if (combatMapToChooseFrom[i].type == typeToFind)
                    {
                        returnList.Add(combatMapToChooseFrom[i]);
                    }
                }
            }
            combatMapToChooseFrom = AllCombatMappings;
            if (combatMapToChooseFrom != null)
            {
                for (int i = 0; i < combatMapToChooseFrom.Count; i++)
                {
                    if (combatMapToChooseFrom[i].type == typeToFind)
                    {
                        returnList.Add(combatMapToChooseFrom[i]);
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Coloured backing drawn behind chooser entries; any other button gets the A icon.
        /// </summary>
        private int GetSlotSprite(Buttons button)
        {
            if (button == Buttons.B)
            {
                return ButtonSlots.B_Icon;
            }
            if (button == Buttons.X)
            {
                return ButtonSlots.X_Icon;
            }
            if (button == Buttons.Y)
            {
                return ButtonSlots.Y_Icon;
            }
            return ButtonSlots.A_Icon;
        }

        /// <summary>
        /// Starting angle of the ring for each button, passed to GetPositionOnCircle; any other
        /// button starts at 0.
        /// </summary>
        private int GetSlotRotationStart(Buttons button)
        {
            int slotRotation = 0;
            switch (button)
            {
                case Buttons.B:
                    slotRotation = -180;
                    break;
                case Buttons.X:
                    slotRotation = -360;
                    break;
                case Buttons.Y:
                    slotRotation = -270;
                    break;
            }
            return slotRotation;
        }

        /// <summary>
        /// Colour for each face button; any other button gets Blue.
        /// </summary>
        private Color GetSlotColor(Buttons button)
        {
            if (button == Buttons.B)
            {
                return Color.Red;
            }
            if (button == Buttons.X)
            {
                return Color.Blue;
            }
            if (button == Buttons.Y)
            {
                return Color.Yellow;                
            }
            return Color.Blue;
        }

        /// <summary>
        /// Returns the button's mapping in the current mode, or null for other buttons and empty
        /// slots.
        /// </summary>
        private SlotMappingBase GetSlotMappingForButton(Buttons button)
        {
            if (combatMode)
            {
                if (button == Buttons.B)
                {
                    return Combat_B_Mapping;
                }
                if (button == Buttons.X)
                {
                    return Combat_X_Mapping;
                }
                if (button == Buttons.Y)
                {
                    return Combat_Y_Mapping;                    
                }
            }
            else
            {
                if (button == Buttons.B)
                {
                    return B_Mapping;
                }
                if (button == Buttons.X)
                {
                    return X_Mapping;
                }
                if (button == Buttons.Y)
                {
                    return Y_Mapping;                    
                }
            }
            return null;
        }

        /// <summary>
        /// Puts the highlight on the button's current mapping when the candidates contain it. With
        /// no mapping the previous index is kept. An index of -1 moves to 0 when there are
        /// candidates.
        /// </summary>
        private void GetExistingSlot(Buttons button)
        {
            var slotMapping = GetSlotMappingForButton(button);
            if (slotMapping != null)
            {
                currentSlotIdx = mappingsToChooseFrom.IndexOf(slotMapping);
            }
            if (currentSlotIdx == -1 && mappingsToChooseFrom.Count > 0)
            {
                currentSlotIdx = 0; ;
            }
        }

        /// <summary>
        /// Set by TryToAddCustomSlot each time a Lantern mapping is added.
        /// </summary>
        public SlotMappingLight globalLantern;

        #region PC hotbar
        /// <summary>
        /// Whether the keyboard hotbar is used, an option the player can turn off.
        /// </summary>
        public static bool USE_PC_MAPPINGS = true;
        /// <summary>
        /// Ten hotbar keys, matching the ten entries of PC_Mappings.
        /// </summary>
        public static MappingLookup[] HotBarButtons = { MappingLookup.HOTBAR_1, MappingLookup.HOTBAR_2, MappingLookup.HOTBAR_3, MappingLookup.HOTBAR_4, MappingLookup.HOTBAR_5,
            MappingLookup.HOTBAR_6, MappingLookup.HOTBAR_7, MappingLookup.HOTBAR_8, MappingLookup.HOTBAR_9, MappingLookup.HOTBAR_10 };
        /// <summary>
        /// The names TryToAddCustomSlot makes tools of; every other item is thrown.
        /// </summary>
        private static string[] CustomSlotNames = { "Glass Jar", "Lantern", "Spade", "Lute", "Slingshot", "Fishing Rod", "Bucket", "Watering Can", "Sickle", "Rainstick" };
        /// <summary>
        /// Each slot is 48 pixels square with 4 pixels between, so slots are 52 pixels apart along
        /// the row.
        /// </summary>
        private const int PC_SLOT_SIZE = 48;
        private const int PC_SLOT_GAP = 4;

        /// <summary>
        /// The hotbar's slots, one per hotbar key, shared by both modes.
        /// </summary>
        public SlotMappingRef[] PC_Mappings = Enumerable.Range(0, 10).Select(i => new SlotMappingRef()).ToArray();

        /// <summary>
        /// The hotbar slot holding the active mapping of the current mode, -1 when none does.
        /// </summary>
        public int Get_PC_Active_Mapping
        {
            get
            {
                // The comparison is by reference, so a mapping counts only if that very object
                // sits in a slot; the first slot holding it is returned.
                SlotMappingBase active = combatMode ? ActiveCombatMapping : ActiveNonCombatMapping;
                return active == null ? -1 : Array.FindIndex(PC_Mappings, slot => slot.slotMapping == active);
            }
        }

        /// <summary>
        /// Method form of Get_PC_Active_Mapping.
        /// </summary>
        internal int GetCurrentPCMapping()
        {
            return Get_PC_Active_Mapping;
        }

        /// <summary>
        /// Puts the mapping in the hotbar slot, taking it out of any other slot.
        /// </summary>
        internal void SetPCMapping(int index, SlotMappingBase mapping, bool combat = false)
        {
            // Out-of-range indices are ignored. A non-null mapping is first taken out of every
            // slot so it occupies at most one; passing null clears just this slot.
            if (index < 0 || index >= PC_Mappings.Length)
            {
                return;
            }
            foreach (SlotMappingRef slot in PC_Mappings)
            {
                if (mapping != null && slot.slotMapping == mapping)
                {
                    slot.slotMapping = null;
                }
            }
            PC_Mappings[index].slotMapping = mapping;
        }

        /// <summary>
        /// Makes the slot's mapping the active one of the mode, or puts it away when it is active
        /// already.
        /// </summary>
        internal void ActivatePCMapping(int index, bool combat = false)
        {
            // Empty or out-of-range slots do nothing. The toggle-off test applies only when the
            // requested mode is the current one, since Get_PC_Active_Mapping reads the current
            // mode's active mapping.
            if (index < 0 || index >= PC_Mappings.Length || PC_Mappings[index].slotMapping == null)
            {
                return;
            }
            if (combat == combatMode && Get_PC_Active_Mapping == index)
            {
                DeactivatePCMapping(combat);
                return;
            }

            SoundManager.PlaySound("UITick");
            // Unlike the face-button path, ActiveButton is left unchanged here. Only a non-combat
            // mapping is passed to ActivateMapping, which sets up the action hint.
            if (combat)
            {
                ActiveCombatMapping?.CleanUp();
                ActiveCombatMapping = PC_Mappings[index].slotMapping;
            }
            else
            {
                ActiveNonCombatMapping?.CleanUp();
                ActiveNonCombatMapping = PC_Mappings[index].slotMapping;
                ActivateMapping(ActiveNonCombatMapping);
            }
        }

        internal void DeactivatePCMapping(bool combat = false)
        {
            // Cleans up and clears the requested mode's active mapping, marks no face button
            // selected and hides the hint.
            if (combat)
            {
                ActiveCombatMapping?.CleanUp();
                ActiveCombatMapping = null;
            }
            else
            {
                ActiveNonCombatMapping?.CleanUp();
                ActiveNonCombatMapping = null;
            }
            ActiveButton = Buttons.RightShoulder;
            StartControlActionDisplay = -1;
        }

        /// <summary>
        /// The slot already holding the named mapping, else the first empty one, else -1.
        /// </summary>
        internal int GetFreePCMapping(string name)
        {
            // For example, with Sword in slot 3 and slots 0 to 2 empty, asking for Sword gives 3
            // and any other name gives 0. A full hotbar without the name gives -1.
            int index = Array.FindIndex(PC_Mappings, slot => slot.slotMapping != null && slot.slotMapping.Name == name);
            return index != -1 ? index : Array.FindIndex(PC_Mappings, slot => slot.slotMapping == null);
        }

        internal string GetPCMappingName(int index)
        {
            // Returns the literal "EMPTY" for an out-of-range index or an empty slot.
            return index >= 0 && index < PC_Mappings.Length && PC_Mappings[index].slotMapping != null ? PC_Mappings[index].slotMapping.Name : "EMPTY";
        }

        /// <summary>
        /// Where a hotbar slot sits on screen: a row along the bottom centre.
        /// </summary>
        private Rectangle GetPCMappingRectangle(int index)
        {
            // The row is 10 × 52 = 520 pixels wide. On a 1280-pixel window it starts at 640 - 260
            // = 380, and slot i sits at 380 + 52i with its top 64 pixels (48 + 16) above the
            // bottom edge.
            int width = PC_Mappings.Length * (PC_SLOT_SIZE + PC_SLOT_GAP);
            return new Rectangle(BaseGame.GameWindowWidth / 2 - width / 2 + index * (PC_SLOT_SIZE + PC_SLOT_GAP), BaseGame.GameWindowHeight - PC_SLOT_SIZE - 16, PC_SLOT_SIZE, PC_SLOT_SIZE);
        }

        internal int GetPCMappingAtMouse()
        {
            // The first slot whose rectangle contains the mouse wins. A point in a gap between
            // slots gives -1.
            for (int i = 0; i < PC_Mappings.Length; i++)
            {
                if (GetPCMappingRectangle(i).Contains(BaseGame.mouseInput.MousePosition.Location))
                {
                    return i;
                }
            }
            return -1;
        }

        internal void DrawSlotHighlight(BaseGame game, int index)
        {
            // Draws a gold outline, 3 thick, around the slot's screen rectangle.
            game.DrawRectOutline(Color.Gold, GetPCMappingRectangle(index), 3);
        }

        /// <summary>
        /// The mapping that uses the item: its container's, an existing one or a new one.
        /// </summary>
        internal SlotMappingBase GetOrCreateMapping(PickupableObject item, ItemContainer container = null)
        {
            // A container gets a new bottle mapping on each call, returned without being added to
            // either master list here. Otherwise the item's own bottle is used, then any mapping
            // with the same name (non-combat first). Only when none exists is one added, without
            // activating or incrementing.
            if (container != null)
            {
                return new SlotMappingBottle(container);
            }
            if (item.bottle != null)
            {
                return item.bottle;
            }

            SlotMappingBase existing = AllNonCombatMappings.Concat(AllCombatMappings).FirstOrDefault(mapping => mapping.Name == item.Name);
            if (existing != null)
            {
                return existing;
            }
            AddMapping(item, false, false);
            // GetMapping finds a custom tool by name. The fallback to the last entry covers the
            // new throwable mapping, which AddMapping appends at the end.
            return GetMapping(item.Name) ?? AllNonCombatMappings.Last();
        }

        /// <summary>
        /// The player's mapping for the item of that ID.
        /// </summary>
        internal static SlotMappingBase CreateSlotMapping(int itemID)
        {
            // Goes through the player's slot set, so GameStatePlayGame.player must already exist.
            return GameStatePlayGame.player.buttonSlots.GetOrCreateMapping(LootManager.GetNewPickupableBasedOnID(itemID));
        }

        internal bool IsThrowable(PickupableObject item)
        {
            SlotMappingBase mapping = GetMapping(item.Name);
            // An item that has a mapping is throwable when the mapping's type is Throwable.
            // Without one, anything outside CustomSlotNames counts as throwable, matching the
            // mapping type AddMapping would create for it.
            return mapping != null ? mapping.type == AbilityType.Throwable : !CustomSlotNames.Contains(item.Name);
        }

        /// <summary>
        /// Raises the player's level for the tool type, and the tool mappings of it.
        /// </summary>
        internal void LevelUpToolsOfType(ToolLevellingType type)
        {
            // Raises the saved tool level, passing the inventory's matching tool when there is
            // one. Then every mapping in either list whose linked item has this levelling type
            // levels up too; mappings without a linked item are skipped by the null-conditional.
            PickupableObject tool = GameStatePlayGame.player.Inventory.GetPickupForTool(type);
            ToolLevel level = GameStatePlayGame.saveData.PlayerData.GetToolLevel(type);
            if (tool != null)
            {
                level.LevelUp(tool);
            }
            else
            {
                level.LevelUp();
            }
            foreach (SlotMappingBase mapping in AllNonCombatMappings.Concat(AllCombatMappings))
            {
                if (mapping.LinkedItemReference?.GetToolLevellingType() == type)
                {
                    mapping.LevelUp();
                }
            }
        }

        /// <summary>
        /// Starts in combat mode with the combat mappings, loading them if demo mode left none.
        /// </summary>
        internal void CombatTestSetup()
        {
            // Loads the catalogue only when it is empty, so repeated calls do not duplicate it;
            // indices 0 to 2 rely on LoadCombatMappings adding at least three. Unlike
            // SetCombatMode, this also works in demo mode and selects X.
            if (AllCombatMappings.Count == 0)
            {
                LoadCombatMappings();
                Combat_B_Mapping = AllCombatMappings[0];
                Combat_X_Mapping = AllCombatMappings[1];
                Combat_Y_Mapping = AllCombatMappings[2];
            }
            combatMode = true;
            ActiveCombatMapping = Combat_X_Mapping;
            ActiveButton = Buttons.X;
        }

        /// <summary>
        /// The hotbar's links are stored as item IDs and container indices.
        /// </summary>
        internal void PrepForSave()
        {
            foreach (SlotMappingRef slot in PC_Mappings)
            {
                // Each slot updates its stored index from this slot set before saving.
                slot.UpdateIndexBeforeSave(this);
            }
        }
        #endregion
    }
}
