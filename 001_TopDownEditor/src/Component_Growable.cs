/*
 * Tracks a crop in a plot: which item was planted, how wet the soil is and which growth stage the
 * crop has reached. Each GiveWater call adds one unit of wetness, Update dries the soil slowly
 * each frame, and ReactToDayChanged advances one stage when the day's water target was met, so
 * growth happens only at day changes. HarvestObject drops the result item on the map and resets
 * the plot. Stage limit, water need and result item come from GrowablePresetManager presets, set
 * in the constructor or in GiveItem.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Graphics;

namespace TopDownEditor 
{ 
    public class Component_Growable
    {
         public const string PLANT = "Plant";
        public const string WATERING_PLANT = "Water";
        /// <summary>
        /// Update removes DRY_PER_COUNT wetness after every COUNT_TO_NEXT_DRY+1 frames spent with
        /// some wetness; e.g. 501 frames take 5 units off.
        /// </summary>
        static int COUNT_TO_NEXT_DRY = 500;
        static int DRY_PER_COUNT = 5;
        /// <summary>
        /// Cap on wetnessFactor; GiveWater stops adding once it reaches this value.
        /// </summary>
        static int MAX_WETNESS = 100;
        static int UI_HEIGHT = 6;
        static int UI_HEIGHT_WITHOUT_BORDER = 4;


        /// <summary>
        /// The planted item; null means an empty plot, which most queries treat as not growing.
        /// </summary>
        public PickupableObject activeObject = null;
        /// <summary>
        /// Water units from 0 to MAX_WETNESS, compared with requiredWaterToGrow to decide the day's
        /// growth.
        /// </summary>
        int wetnessFactor;
        int dryingCount;

        public bool Ripe { get { return growingStage >= maxGrowingStage; } }
        internal int maxGrowingStage = 3;
        internal int requiredWaterToGrow = 50;
        /// <summary>
        /// 0 to MaxGrowingStage;
        /// </summary>
        public int growingStage;
        /// <summary>
        /// Set once the day's water target is passed; cleared when a stage is gained or on Reset.
        /// </summary>
        internal bool wateredCurrentDay;
        bool Fertilised = false;
        int ResultLootID;

        bool GrownFromScratch = false;
        public bool autogrow = false;

        /// <summary>
        /// Game time of the last watering, in seconds; DrawUI shows the water bar for
        /// SHOW_WATER_DISPLAY seconds after it.
        /// </summary>
        double LastWateredTime = -1;
        double SHOW_WATER_DISPLAY = 1.5;

        InteractableObject parent;

        /// <summary>
        /// With presetID -1 the plot starts empty; otherwise it is planted with the preset's result
        /// item at the given stage, and GrownFromScratch is set back to false so harvesting it
        /// raises no plant-and-harvest event.
        /// </summary>
        public Component_Growable(InteractableObject parent, int presetID, int stage, bool autogrow)
        {
            this.parent = parent;
            if (presetID != -1)
            {
                GiveItem(LootManager.GetNewPickupableBasedOnID(GrowablePresetManager.presets[presetID].ResultLootID), presetID);
                this.growingStage = stage;
                GrownFromScratch = false;
            }
            this.autogrow = autogrow;

        }

        internal void GiveItem(PickupableObject pickupableGameObject, int presetID)
        {
            if (activeObject != null)
            {
                // Any crop already in the plot goes to the player's inventory before the new one
                // replaces it.
                GameStatePlayGame.player.Inventory.Add(activeObject,false);
            }
            activeObject = pickupableGameObject;
            // presetID -1 lets the item's own preset decide; either way the preset's stage limit,
            // water need and result item overwrite the current values.
            presetIdx = presetID == -1 ? activeObject.GrowablePresetIdx : presetID;
            if (presetID == -1)
            {
                maxGrowingStage = GrowablePresetManager.presets[activeObject.GrowablePresetIdx].MaxGrowingStage;
                requiredWaterToGrow = GrowablePresetManager.presets[activeObject.GrowablePresetIdx].WaterRequiredToGrow;
                ResultLootID = GrowablePresetManager.presets[activeObject.GrowablePresetIdx].ResultLootID;
            }
            else
            {
                maxGrowingStage = GrowablePresetManager.presets[presetID].MaxGrowingStage;
                requiredWaterToGrow = GrowablePresetManager.presets[presetID].WaterRequiredToGrow;
                ResultLootID = GrowablePresetManager.presets[presetID].ResultLootID;
            }

            // Marks the crop as planted by the player, which lets HarvestObject raise the
            // plant-and-harvest event.
            GrownFromScratch = true;

            if (GameStatePlayGame.player != null)
            {
                GameStatePlayGame.player.eventsController.Add(EventType.PLANT_N_FERTILISE, 0);
            }
        }
        public override string ToString()
        {
            if (activeObject == null) return "Empty";

            if (Ripe) return "Ripe!";

            // The order of checks matters: empty takes priority over ripe, and ripe over the
            // watering states.
            if (wateredCurrentDay || requiredWaterToGrow == 0 || autogrow)        return "Growing" ;

            return "H20 me!";

        }

        internal bool IsWaterRequired()
        {
           // Water is wanted only for a planted, unripe crop that has not met today's target, does
           // not grow on its own and needs some water.
           return ( activeObject != null  && !Ripe && !wateredCurrentDay && !autogrow && requiredWaterToGrow >0);
        }

        internal void GiveWater()
        {
            if (activeObject != null)
            {
                // At MAX_WETNESS further watering is ignored, including the timestamp, so the bar
                // is not shown again.
                if (wetnessFactor < MAX_WETNESS)
                {
                    LastWateredTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    wetnessFactor++;
                    // The target is passed on the call that makes wetness exceed
                    // requiredWaterToGrow; with 50 required, the 51st unit does it. Each later
                    // call below the cap raises the water event again.
                    if (wetnessFactor > requiredWaterToGrow && !Ripe)
                    {
                        GameStatePlayGame.player.eventsController.Add(EventType.WATER, 1);
                        wateredCurrentDay = true;
                    }
                }
            }
        }

        internal void Update()
        {
            if (wetnessFactor > 0)
            {
                dryingCount++;

                if (dryingCount > COUNT_TO_NEXT_DRY)
                {
                    dryingCount = 0;
                    wetnessFactor = wetnessFactor - DRY_PER_COUNT;
                    if (wetnessFactor < 0) wetnessFactor = 0;
                }
            }
        }

        public void ReactToDayChanged()
        {

            // At a day change the crop counts as watered if wetness reached the target (here
            // exactly 50 of 50 is enough) or if it autogrows.
            if (wetnessFactor >= requiredWaterToGrow || autogrow)
            {
                wateredCurrentDay = true;
            }

            // A crop gains at most one stage per day, and wetness is spent only when a stage is
            // gained; a ripe crop keeps both its wetness and its watered flag.
            if (wateredCurrentDay && growingStage < maxGrowingStage)
            {
                growingStage++;
                wetnessFactor = 0;
                wateredCurrentDay = false;
            }

        }

        internal void HarvestObject()
        {
            if (activeObject != null)
            {
                if (GrownFromScratch)
                {
                    GameStatePlayGame.player.eventsController.Add(EventType.PLANT_N_HARVEST, 0);
                }
                GameStatePlayGame.player.eventsController.Add(EventType.HARVEST, 0);
                // The result is a new item from ResultLootID, placed at the plot's top-left as a
                // 16x16 object and given a bounce before it is added to the current map.
                PickupableObject objectToGive = LootManager.GetNewPickupableBasedOnID(ResultLootID);

                objectToGive.Location.X = parent.Location.X;
                objectToGive.Location.Y = parent.Location.Y;
                objectToGive.Location.Width = 16;
                objectToGive.Location.Height = 16;
                objectToGive.BounceAround();
                GameStatePlayGame.currentMap.AddDynamicGameObject(objectToGive  );

                // Reset keeps an autogrow crop in place, so it regrows from stage 0 without
                // replanting.
                Reset();

            }
        }

        /// <summary>
        /// Creates the result item without checking ripeness or resetting the plot.
        /// </summary>
        internal PickupableObject TakeRipeObject()
        {
            return LootManager.GetNewPickupableBasedOnID(ResultLootID);
        }

        /// <summary>
        /// Returns the plot to stage 0 and clears the fertiliser; wetness and the stage limit,
        /// which Fertilise may have lowered to 2, stay as they are.
        /// </summary>
        internal void Reset()
        {
            if (!autogrow)
            {
                activeObject = null;
            }
            growingStage = 0;
            wateredCurrentDay = false;
            Fertilised = false;
            FertiliseType = BottleContent.EMPTY;
        }

        internal void DrawUI(BaseGame game, InteractableObject parent)
        {


            if (!Ripe)
            {
                if (wetnessFactor > 0)
                {
                    if (BaseGame.gametime.TotalGameTime.TotalSeconds < LastWateredTime + SHOW_WATER_DISPLAY)
                    {
                        game.DrawColoredRectangle(new Rectangle(parent.Location.X + 0, parent.Location.Bottom + 0,
                            parent.Location.Width, UI_HEIGHT), Color.White);

                        if (wetnessFactor <= requiredWaterToGrow)
                        {
                            // The bar fills in proportion to the day's target. Example: 25 of 50
                            // water on a 34-wide plot fills (25/50)*32 = 16 px.
                            int fractionOfRequiredWater = (int)(((float)wetnessFactor / (float)requiredWaterToGrow) * (parent.Location.Width - 2));

                            game.DrawColoredRectangle(new Rectangle(parent.Location.X + 1, parent.Location.Bottom + 1,
                                fractionOfRequiredWater, UI_HEIGHT_WITHOUT_BORDER), Color.LightBlue);

                        }
                        else
                        {
                            // Past the target the bar is full light blue, and a dark blue overlay
                            // shows progress from the target up to MAX_WETNESS; e.g. 75 with 50
                            // required on a 34-wide plot gives (25/50)*32 = 16 px.
                            game.DrawColoredRectangle(new Rectangle(parent.Location.X + 1, parent.Location.Bottom + 1,
                               parent.Location.Width - 2, UI_HEIGHT_WITHOUT_BORDER), Color.LightBlue);


                            int fractionOfFurtherWater = (int)(((float)(wetnessFactor - requiredWaterToGrow) / (float)(MAX_WETNESS - requiredWaterToGrow)) * (parent.Location.Width - 2));

                            game.DrawColoredRectangle(new Rectangle(parent.Location.X + 1, parent.Location.Bottom + 1,
                                fractionOfFurtherWater, UI_HEIGHT_WITHOUT_BORDER), Color.DarkBlue);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Jumps straight to ripe without touching the water state.
        /// </summary>
        internal void InstantGrow()
        {
            growingStage = maxGrowingStage;
        }

        /// <summary>
        /// Fertilising works only once, at stage 0, and sets the ripe stage to 2. What it was
        /// fertilised with is kept.
        /// </summary>
        internal void Fertilise(BottleContent fertiliser = BottleContent.EMPTY)
        {
            if (!Fertilised && growingStage == 0)
            {
                Fertilised = true;
                FertiliseType = fertiliser;
                maxGrowingStage = 2;
            }
        }

        /// <summary>
        /// The most water a preset can ask for, the wettest a plot gets.
        /// </summary>
        public const int WATER_REQUIRED_CAP = 100;

        /// <summary>
        /// What the plot was fertilised with, EMPTY when it was not.
        /// </summary>
        public BottleContent FertiliseType = BottleContent.EMPTY;
        /// <summary>
        /// Preset index used by GetPreset; -1 until GiveItem runs.
        /// </summary>
        private int presetIdx = -1;

        public InteractableObject Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// How much of the water needed today the plot has had, 0 to 1.
        /// </summary>
        public float WetnessCompletion
        {
            // Example: 30 water of 50 required gives 0.6, and anything at or above 50 gives 1. A
            // plot that needs no water reports 0.
            get { return requiredWaterToGrow > 0 ? System.Math.Min(1f, wetnessFactor / (float)requiredWaterToGrow) : 0f; }
        }

        internal GrowablePreset GetPreset()
        {
            // Null for an empty plot or for a preset index outside the preset list.
            return activeObject != null && presetIdx >= 0 && presetIdx < GrowablePresetManager.presets.Count ? GrowablePresetManager.presets[presetIdx] : null;
        }

        /// <summary>
        /// True when a crop is in and is at most stagesShort stages from ripe.
        /// </summary>
        internal bool IsGrown(int stagesShort)
        {
            // Example: with a max stage of 3, IsGrown(1) is true from stage 2 on.
            return activeObject != null && growingStage >= maxGrowingStage - stagesShort;
        }

        /// <summary>
        /// Waters the plot fully for the day at once, as a worker does.
        /// </summary>
        internal void GiveRequiredWater()
        {
            // Raises wetness to one above the target, the first value GiveWater treats as enough,
            // without lowering a higher value or going past MAX_WETNESS; e.g. 10 of 50 becomes 51.
            wetnessFactor = System.Math.Min(MAX_WETNESS, System.Math.Max(wetnessFactor, requiredWaterToGrow + 1));
            wateredCurrentDay = true;
        }

        /// <summary>
        /// Seeds can only be planted in the seasons their crop grows in.
        /// </summary>
        internal bool CanPlantThis(int itemID)
        {
            // An unknown item, a non-seed or a seed without a valid preset is allowed; only seeds
            // with a preset are checked against that preset's season.
            if (!LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject item) || item.typeOfPickup != PickupType.SEED
                || item.GrowablePresetIdx < 0 || item.GrowablePresetIdx >= GrowablePresetManager.presets.Count)
            {
                return true;
            }
            return SeasonSpriteManager.IsSeasonValidToDraw(GrowablePresetManager.presets[item.GrowablePresetIdx].seasonUse);
        }

        internal void DrawDebug(BaseGame game)
        {
            game.DrawString(growingStage + " of " + maxGrowingStage, parent.Location.Center.ToVector2(), Color.White);
        }
    }
}
