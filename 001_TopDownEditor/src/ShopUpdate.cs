/*
 * Spawns temporary customer sims for the goods store, blacksmith, apothecary and inn, and runs a
 * fixed tavern timetable of performer events that also steps a stage sprite up and down. Before a
 * customer is added, the shop is opened by triggering its sign. Every overload that takes string[]
 * ignores it, acts on the shop of one type in the current map, and does nothing when that map has
 * none. InitShopTimings fills the timetable that UpdateInnkeeperOpen advances on each call, and
 * ChangedLevel drops the cached stage object and cleans up activated events. All state is static
 * and shared: the timetable, the cached stage object, its frame countdown and the spawn odds.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Collections.Generic;

namespace TopDownEditor
{
    public static class ShopUpdate
    {
        /// <summary>
        /// Used as the exclusive upper bound in UpdateInnkeeperOpen, where a patron spawns only
        /// when Next(1500) returns 1, about one call in 1500 while the inn is open.
        /// </summary>
        private static int ChanceOfNewPatron = 1500;
        /// <summary>
        /// Replaced in AddPatient by a fresh random value from 600 to 999, since Random.Next
        /// excludes its upper bound.
        /// </summary>
        private static int ChanceOfNewPatient = 300;
        public static int CurrentPatientWaitCounter = -1;

        /// <summary>
        /// Resets the tavern schedule to 24 entries, three performer types on four dates each, with
        /// an afternoon slot from 12 to 17 and an evening slot from 19 to 23. Clearing first means
        /// repeated calls don't stack duplicate entries. Clearing stageObj forces the stage object
        /// to be looked up again.
        /// </summary>
        public static void InitShopTimings()
        {
            stageObj = null;
            TavernTimetable.Clear();
            // Juggler entries fall on dates 1, 4, 8 and 11, taking a different constructor
            // argument in the afternoon and evening slots.
            TavernTimetable.Add(
		        new EventTiming()
                {
                    DayDuration = 0,
                    StartTime = 12,
                    EndTime = 17,
			        LinkedEvent = new JugglerEvent(2),
			        StartDate = 1,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new JugglerEvent(5),
			        StartDate = 1,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new JugglerEvent(2),
			        StartDate = 4,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new JugglerEvent(5),
			        StartDate = 4,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new JugglerEvent(2),
			        StartDate = 8,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new JugglerEvent(5),
			        StartDate = 8,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new JugglerEvent(2),
			        StartDate = 11,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new JugglerEvent(5),
			        StartDate = 11,
		        });

            // Mummer entries fall on dates 2, 5, 9 and 12, with the same argument in both slots.
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 2,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 2,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 5,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 5,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 9,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 9,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 12,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new MummerEvent(3),
			        StartDate = 12,
		        });

            // Bard entries fall on dates 3, 6, 10 and 13, so no date in the table has two
            // performer types.
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new BardEvent(1),
			        StartDate = 3,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new BardEvent(4),
			        StartDate = 3,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new BardEvent(1),
			        StartDate = 6,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new BardEvent(4),
			        StartDate = 6,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 12,
			        EndTime = 17,
			        LinkedEvent = new BardEvent(1),
			        StartDate = 10,
		        });
            TavernTimetable.Add(
		        new EventTiming()
		        {
			        DayDuration = 0,
			        StartTime = 19,
			        EndTime = 23,
			        LinkedEvent = new BardEvent(4),
			        StartDate = 10,
		        });
            TavernTimetable.Add(
                new EventTiming()
                {
                    DayDuration = 0,
                    StartTime = 12,
                    EndTime = 17,
                    LinkedEvent = new BardEvent(1),
                    StartDate = 13,
                });
            TavernTimetable.Add(
            new EventTiming()
            {
                DayDuration = 0,
                StartTime = 19,
                EndTime = 23,
                LinkedEvent = new BardEvent(4),
                StartDate = 13,
            });
        }

        public static void AddGoodsShopper(string[] arguments)
        {
            AddGoodsShopper();
        }
        public static void AddGoodsShopper()
        {
            // Returns without spawning anything when the current map has no goods store, and the
            // shop is left closed.
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.GoodsStore, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                OpenShop(shop);
                // Routed through AddNewShopper, so the sim is created with the default null
                // region.
                AddNewShopper(shop, ScriptedBehaviours.GoodStoreCustomer);
            }
        }
        public static void AddGoodsShopper(RegionRep fromregion)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.GoodsStore, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                OpenShop(shop);
                // Unlike the parameterless overload, this passes the region straight to
                // CreateSimForShop.
                SimManager.AddTemporarySim(SimManager.CreateSimForShop(shop, SimManager.RandomGender(), ScriptedBehaviours.GoodStoreCustomer, false, fromregion));
            }
        }
        public static void AddGoodsShopperForPodium(string[] arguments)
        {
            AddGoodsShopperForPodium();
        }
        public static void AddGoodsShopperForPodium()
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.GoodsStore, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                OpenShop(shop);
                // The extra false argument is the one AddNewInnCustomer passes as true. The result
                // is cast with as, so it is null if the created sim is not a ScriptSim_NPC.
                ScriptSim_NPC newshopper = SimManager.CreateSimForShop(shop, SimManager.RandomGender(), ScriptedBehaviours.GoodStoreCustomer, false, null, false) as ScriptSim_NPC;
                // The podium is taken from whatever the player is currently set to interact with.
                // It is used only when that object is a ShopPlinth; otherwise a banner reports it
                // and the shopper is still added with no podium set.
                if (GameStatePlayGame.player.ObjToInteract != null && GameStatePlayGame.player.ObjToInteract.type == InteractType.ShopPlinth)
                {
                    newshopper.usingthis = GameStatePlayGame.player.ObjToInteract;
                }
                else
                {
                    BaseGame.AddBanner("Not found podium to go to");
                }
                SimManager.AddTemporarySim(newshopper);
            }
        }

        /// <summary>
        /// Apothecary patients go through AddPatient so that they get an order and an ailment.
        /// Every other behaviour gets a plain sim with the optional region.
        /// </summary>
        public static void AddNewShopper(Shop shop, ScriptedBehaviours scriptedBehaviour, RegionRep? fromregion = null)
        {
            if (scriptedBehaviour == ScriptedBehaviours.ApothecaryPatient)
            {
                AddPatient(shop);
            }
            else
            {
                SimManager.AddTemporarySim(SimManager.CreateSimForShop(shop, SimManager.RandomGender(), scriptedBehaviour, false, fromregion));
            }
        }
        public static void AddGoodsWindowShopper(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.GoodsStore, ScriptedBehaviours.GoodStoreWindowShopper);
        }
        public static void AddGoodsAnimalBrowser(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.GoodsStore, ScriptedBehaviours.GoodStoreAnimalBrowser);
        }
        public static void AddAnimalBuyer(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.GoodsStore, ScriptedBehaviours.GoodStoreAnimalBuyer);
        }
        public static void AddGoodsSeller(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.GoodsStore, ScriptedBehaviours.ShopTradeIn);
        }
        public static void AddBlacksmithSeller(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.Blacksmith, ScriptedBehaviours.ShopTradeIn);
        }
        internal static void AddBlacksmithSharpener()
        {
            DebugAddShopperForShopType(ShopType.Blacksmith, ScriptedBehaviours.BlacksmithCustomerSharpener);
        }
        public static void AddApothSeller(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.Apothecary, ScriptedBehaviours.ShopTradeIn);
        }
        public static void AddBlacksmithCustomer(string[] arguments)
        {
            DebugAddShopperForShopType(ShopType.Blacksmith, ScriptedBehaviours.BlacksmithCustomer);
        }

        /// <summary>
        /// Shared body of the debug spawners: it looks up the shop of the given type in the current
        /// map, opens it, then adds one shopper with the given behaviour.
        /// </summary>
        private static void DebugAddShopperForShopType(ShopType shopType, ScriptedBehaviours behaviour)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(shopType, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                OpenShop(shop);
                AddNewShopper(shop, behaviour);
            }
        }
        /// <summary>
        /// Marks every saved shop closed, across all levels and not only the current map. OpenShop
        /// reads this flag, so a shop counts as open again only once something sets Open after this
        /// call.
        /// </summary>
        public static void Update()
        {
            for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; ++i)
            {
                GameStatePlayGame.saveData.SavedShops[i].Open = false;
            }
        }

        internal static void AddBlacksmithCollector(string[] arguments)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                OpenShop(shop);
                // The order is registered on the shop before the collector sim is created for it,
                // and the sim starts at the shop's offscreen appear point.
                CustomerOrder order = shop.CreateRandomBlacksmithOrder();
                shop.AddOrder(order);
                SimManager.AddTemporarySim(SimManager.CreateSimForCollectingBlacksmithOrder(order, shop, shop.ShopData.offscreenAppearPoint, SimManager.RandomGender()));
            }
        }

        /// <summary>
        /// Adds a random order to the current map's blacksmith without spawning anyone to collect
        /// it.
        /// </summary>
        public static void AddBlacksmithOrder()
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Blacksmith, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {                
                shop.AddOrder(shop.CreateRandomBlacksmithOrder());
            }
        }

        /// <summary>
        /// Opens a shop by interacting with the sign that shares its HomeID, not by setting Open
        /// directly. Nothing happens if the shop is already open, no sign is found, or the sign is
        /// already open.
        /// </summary>
        internal static void OpenShop(Shop shop)
        {
            if (shop.Open == false)
            {
                InteractableObject sign = GameStatePlayGame.FindInteractableOfTypeForHomeID(InteractType.Sign, shop.HomeID);
                if (sign != null && sign.Open == false)
                {
                    sign.OnInteract(null);
                }
            }
        }

        public static ScriptSim_NPC AddPatientMalady(Shop apoth, int forcedMaladyID = -1)
        {
            // forcedMaladyID is an index into Maladies and is turned into that malady's UID. For
            // example, 2 passes Maladies[2].UID, while -1 passes -1 on to AddPatient.
            return AddPatient(apoth, forcedMaladyID != -1 ? GameStatePlayGame.ApothAilmentManager.Maladies[forcedMaladyID].UID : -1);
        }

        public static ScriptSim_NPC AddPatient(Shop apoth, int ailment = -1, RegionRep? fromregion = null)
        {
            OpenShop(apoth);
            // The order is built first because its patientType decides the flag passed to
            // CreateSimForShop below.
            CustomerOrder order = apoth.SetupOrderForApothShop();
            // The ailment overrides the order's own one only if it is a key in AilmentLookup. Any
            // other ID leaves the ailment chosen by SetupOrderForApothShop.
            if (GameStatePlayGame.ApothAilmentManager.AilmentLookup.ContainsKey(ailment))
            {
                order.AilmentID = ailment;
            }
            ScriptSim_NPC patient = SimManager.CreateSimForShop(apoth, SimManager.RandomGender(), ScriptedBehaviours.ApothecaryPatient, order.patientType == PatientType.MALADY, fromregion) as ScriptSim_NPC;
            // The order is attached before AddTemporarySim, so the patient already carries it when
            // it joins the sims.
            patient.SetCustomerOrder(order);
            SimManager.AddTemporarySim(patient);
            ChanceOfNewPatient = BaseGame.randgenerator.Next(600, 1000);
            return patient;
        }

        internal static void DrawOverlay(BaseGame game)
        {
        }

        /// <summary>
        /// Clears the cached stage object so that the next activated event looks it up in the new
        /// map. It then calls Cleanup on each activated event whose LocationID is the map that
        /// IsCurrentMap reports when this runs.
        /// </summary>
        internal static void ChangedLevel()
        {
            stageObj = null;
            for (int i = 0; i < TavernTimetable.Count; ++i)
            {
                if (TavernTimetable[i].Activated && TavernTimetable[i].LinkedEvent != null && GameStatePlayGame.IsCurrentMap(TavernTimetable[i].LinkedEvent.LocationID))
                {
                    TavernTimetable[i].LinkedEvent.Cleanup();
                }
            }
        }

        /// <summary>
        /// Advances the tavern timetable once per call and, when no event is raising the stage,
        /// lowers it back down. A null inn skips all of it, including the timetable update.
        /// </summary>
        internal static void UpdateInnkeeperOpen(Shop inn, bool isOpen)
        {
            if (inn != null)
            {
                bool reduceStageMoment = UpdateTavernTimetable();
                if (reduceStageMoment == false && stageObj != null)
                {
                    // The lowering counts down AnimSpeed and steps the sprite down one index every
                    // STAGE_ANIM_FRAMES calls until it reaches 3777, then drops the cached object.
                    // With the default of 10, going from 3784 to 3777 takes 7 steps, which is 70
                    // calls.
                    --AnimSpeed;
                    if (AnimSpeed <= 0)
                    {
                        AnimSpeed = STAGE_ANIM_FRAMES;
                        if (stageObj.SpriteIdx > 3777)
                        {
                            stageObj.SetNewSprite(stageObj.SpriteIdx - 1);
                        }
                        else
                        {
                            stageObj = null;
                        }
                    }
                }

                // The random spawn happens only while isOpen is true. The timetable and the stage
                // animation above still advance when the inn is closed.
                if (isOpen && BaseGame.randgenerator.Next(ChanceOfNewPatron) == 1)
                {
                    AddNewInnCustomer(inn.GetCustomerStartLocationBasedOnScreenPosition(), inn);
                }
            }
        }

        /// <summary>
        /// Updates each timetable entry and reports whether any of them asked for the stage to be
        /// raised. Each entry's Update receives true only while the stage object is cached and at
        /// its lowest sprite, 3777.
        /// </summary>
        private static bool UpdateTavernTimetable()
        {
            bool reduceStageAnim = false;
            for (int i = 0; i < TavernTimetable.Count; ++i)
            {
                if (TavernTimetable[i].Update(stageObj != null && stageObj.SpriteIdx == 3777))
                {
                    // Once any entry returns true, the flag stays set for the rest of the loop and
                    // for the return value.
                    reduceStageAnim = true;
                }
                if (TavernTimetable[i].Activated)
                {
                    if (stageObj == null)
                    {
                        // The stage object is looked up by name in the current map only while no
                        // object is cached, so the lookup runs again after InitShopTimings,
                        // ChangedLevel or the lowering step have cleared it.
                        stageObj = GameStatePlayGame.currentMap.FindGameObject("AnimObj5180") as PlaceableAnimatedObject;
                    }
                    if (reduceStageAnim && stageObj != null)
                    {
                        // This countdown shares AnimSpeed with the lowering in
                        // UpdateInnkeeperOpen. It runs once for each activated entry in the loop
                        // after the flag is set, and raises the sprite one index at a time up to
                        // 3784.
                        --AnimSpeed;
                        if (AnimSpeed <= 0)
                        {
                            AnimSpeed = STAGE_ANIM_FRAMES;
                            if (stageObj.SpriteIdx < 3784)
                            {
                                stageObj.SetNewSprite(stageObj.SpriteIdx + 1);
                            }
                        }
                    }
                }
            }
            return reduceStageAnim;
        }

        /// <summary>
        /// Adds an inn customer only when GameStatePlayGame.FindEatPoint finds an eat point for the
        /// inn's HomeID. The sim is created for the inn with the final argument set to true.
        /// </summary>
        private static void AddNewInnCustomer(Point location, Shop inn)
        {
            ScriptObject_LevelMarker eatpoint = GameStatePlayGame.FindEatPoint(inn.HomeID);
            if (eatpoint != null)
            {
                SimManager.AddTemporarySim(SimManager.CreateSimForShop(inn, SimManager.RandomGender(), ScriptedBehaviours.InnCustomer, false, null, true));
            }
        }

        public static void AddInnCustomer(string[] arguments)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Inn, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                AddNewInnCustomer(shop.GetCustomerStartLocationBasedOnScreenPosition(), shop);
            }
        }

        /// <summary>
        /// The inn lookup only checks that the current map has an inn. The bard is placed at fixed
        /// world coordinates that are not taken from the inn.
        /// </summary>
        public static void AddInnBard(string[] arguments)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Inn, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(6560, 2900), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Bard")));
            }
        }

        internal static void AddInnJuggler(string[] arguments)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Inn, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(6560, 2900), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Juggler")));
            }
        }
        /// <summary>
        /// Spawns three mummers at fixed points: one with the Entertainment behaviour and two with
        /// MummerExtra placed 80 units to its left and 100 units to its right, slightly lower.
        /// </summary>
        internal static void AddInnMummers(string[] arguments)
        {
            Shop shop = GameStatePlayGame.saveData.GetShopTypeInLevel(ShopType.Inn, GameStatePlayGame.GetCurrentMapID());
            if (shop != null)
            {
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(6540, 2858), ScriptedBehaviours.Entertainment, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer1")));
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(6460, 2916), ScriptedBehaviours.MummerExtra, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer2")));
                SimManager.AddTemporarySim(SimManager.CreateScriptedNPC(new Point(6640, 2916), ScriptedBehaviours.MummerExtra, SimManager.RandomGender(), CharacterManager.GetCharacter("Mummer3")));
            }
        }

        /// <summary>
        /// Filled by InitShopTimings and walked in order by UpdateTavernTimetable and ChangedLevel.
        /// </summary>
        private static List<EventTiming> TavernTimetable = new List<EventTiming>();
        /// <summary>
        /// Cached stage sprite object from the current map, or null when it has not been found yet
        /// or has been released after lowering.
        /// </summary>
        private static PlaceableAnimatedObject stageObj = null;        
        /// <summary>
        /// Frame countdown shared by raising and lowering the stage. Each time it reaches zero or
        /// below it is reset to STAGE_ANIM_FRAMES and the sprite moves one index.
        /// </summary>
        private static int AnimSpeed = STAGE_ANIM_FRAMES;
        private static int STAGE_ANIM_FRAMES = 10;
    }
}
