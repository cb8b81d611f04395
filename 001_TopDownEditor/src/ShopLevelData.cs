/*
 * Describes one shop's layout on a level and tracks its customers while the level runs. The public
 * fields (queue points, areas, spawn and window points, IDs) are what XmlSerializer saves, and the
 * [XmlIgnore] and private fields are runtime state only. Customer NPCs call AssignToQueue,
 * QueryQueuePosition with GetQueuePosition, and RemoveFromQueue to stand in line, and
 * SetCustomerIntent and ClearCustomerIntent record who is being served. Update offers the player
 * the shop interaction, and Draw renders an overlay of every point and area plus shop statistics.
 * OnEnterLevel resets the customer state when a level is entered.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class ShopLevelData
    {
        /// <summary>
        /// Matches the six Queue fields: AssignToQueue caps the list at this count, so each index 0
        /// to 5 has its own point in GetQueuePosition.
        /// </summary>
        private static int QUEUE_MAX = 6;
        /// <summary>
        /// Map-space standing points; the customer at index 0 of queuepoints belongs at Queue1,
        /// index 1 at Queue2, and so on.
        /// </summary>
        public Point Queue1;
        public Point Queue2;
        public Point Queue3;
        public Point Queue4;
        public Point Queue5;
        public Point Queue6;
        public Rectangle MusicArea;
        public Rectangle ServingArea;
        public Rectangle ShopEntryArea;
        /// <summary>
        /// Window spots already handed out by GetWindowPosition; RemovePeerPoint frees them again.
        /// </summary>
        [XmlIgnore]
        public List<Point> windowspots = new List<Point>();

        public int ShopID = 9;

        public int ShopSaleLoottable = 9;

        [XmlIgnore]
        public CustomerRequest CurrentCustomerRequest;
        [XmlIgnore]
        public CustomerOrder currentlyServingOrder;
        [XmlIgnore]
        public ScriptSim_NPC currentlyServingSim;
        /// <summary>
        /// Customers in queue order; list order is the queue order, so removing one moves everyone
        /// behind it forward by one.
        /// </summary>
        [XmlIgnore]
        public List<ScriptSim_NPC> queuepoints = new List<ScriptSim_NPC>();
        /// <summary>
        /// Passed to the player's InteractAvailable by Update, which sets its HomeID to ShopID
        /// before each use.
        /// </summary>
        [XmlIgnore]
        InteractableObject fakeObject = new InteractableObject()
        {
            type = InteractType.ShopInteract
        };

        /// <summary>
        /// Read by GetPatienceCountdown and the Draw readout; nothing in this class changes either
        /// value.
        /// </summary>
        public int patienceCounter = 1000;
		public int MaxPatience = 1000;
		public Point offscreenAppearPoint;
        public Point instorePoint;
        public Point inCraftAreaPoint;

        public List<int> ShopRelatedItemsOnPurchase = new List<int>();
        /// <summary>
        /// Private, so XmlSerializer skips it; Update looks the shop up only while this is still
        /// null.
        /// </summary>
        private Shop connectedShop;
		public List<Point> spotsForWindow;

        [XmlIgnore]
        public List<Stock> CraftingMaterials = new List<Stock>(3);
        [XmlIgnore]
        public int SelectedRecipe = -1;
        public string MusicName;
        public int stopMusicRadius;
        internal void Draw(BaseGame game)
        {
            // The map comes from whichever mode is running, so the navigation checks below test
            // the map that is shown.
            var map = GameStateGameModeEditor.IsInEditor ? GameStateGameModeEditor.currentMap : GameStatePlayGame.currentMap;
            game.DrawColoredRectangleScreenRelative(MusicArea, Color.Green * 0.4f);
            game.DrawColoredRectangleScreenRelative(ServingArea, Color.Red * 0.4f);
            game.DrawColoredRectangleScreenRelative(ShopEntryArea, Color.Yellow * 0.4f);
            game.DrawRectOutlineRelative(Color.Green, MusicArea, 3);
            game.DrawRectOutlineRelative(Color.Red, ServingArea, 3);
            game.DrawRectOutlineRelative(Color.Yellow, ShopEntryArea, 3);

            // Text is white on navigable ground and red off it; the box turns gold once that many
            // customers are queued, e.g. with 3 queued, boxes 1 to 3 are gold.
            game.DrawStringInBox("1", game.ConvertToScreenSpace(Queue1).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue1) ? Color.White : Color.Red, queuepoints.Count > 0 ? Color.Gold : Color.Black);
            game.DrawStringInBox("2", game.ConvertToScreenSpace(Queue2).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue2) ? Color.White : Color.Red, queuepoints.Count > 1 ? Color.Gold : Color.Black);
            game.DrawStringInBox("3", game.ConvertToScreenSpace(Queue3).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue3) ? Color.White : Color.Red, queuepoints.Count > 2 ? Color.Gold : Color.Black);
            game.DrawStringInBox("4", game.ConvertToScreenSpace(Queue4).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue4) ? Color.White : Color.Red, queuepoints.Count > 3 ? Color.Gold : Color.Black);
            game.DrawStringInBox("5", game.ConvertToScreenSpace(Queue5).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue5) ? Color.White : Color.Red, queuepoints.Count > 4 ? Color.Gold : Color.Black);
            game.DrawStringInBox("6", game.ConvertToScreenSpace(Queue6).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(Queue6) ? Color.White : Color.Red, queuepoints.Count > 5 ? Color.Gold : Color.Black);
            
            game.DrawStringInBox("Inside", game.ConvertToScreenSpace(instorePoint).ToVector2(), map.AccurateDoesPositionHaveNavigation(instorePoint) ? Color.White : Color.Red, Color.Black);
            game.DrawStringInBox("Craft", game.ConvertToScreenSpace(inCraftAreaPoint).ToVector2(), map.AccurateDoesPositionHaveNavigation(inCraftAreaPoint) ? Color.White : Color.Red, Color.Black);
            // spotsForWindow has no initializer, so it stays null unless set or loaded; the check
            // skips these labels then.
            if (spotsForWindow != null)
                for (int n = 0; n < spotsForWindow.Count; ++n)
                {
                    game.DrawStringInBox("S", game.ConvertToScreenSpace(spotsForWindow[n]).ToVector2(), map.AccurateDoesPositionHaveNavigation(spotsForWindow[n]) ? Color.White : Color.Red, Color.Black);
                }

            // The label shows Inn when no shop is registered for ShopID, following GetShopType.
            game.DrawStringInBox("Spawn\n" + GetShopType().ToString(), game.ConvertToScreenSpace(offscreenAppearPoint).ToVector2(), 
                map.AccurateDoesPositionHaveNavigation(offscreenAppearPoint) ? Color.White : Color.Red, Color.Black * 0.4f);

            var shop = GameStatePlayGame.saveData.GetShopForHomeID(ShopID);
            // Shop statistics appear only during play, not in the editor.
            if (shop != null && GameStateGameModeEditor.IsInEditor == false)
            {
                if (shop.typeOfShop == ShopType.GoodsStore)
                {
                    for (int n = 0; n < shop.PodiumList.Count; ++n)
                    {
                        game.DrawStringInBox(shop.PodiumList[n].stall.GetInfo(), game.ConvertToScreenSpace(shop.PodiumList[n].Location.Center).ToVector2(), Color.White, Color.Black);
                    }
                }

                for (int i = 0; i < shop.Workers.Count; i++)
                {
                    game.DrawStyledString("Worker " + shop.Workers[i].Name + " owed " + shop.Workers[i].WageToPay
                    +(shop.IsWorkerWorking(shop.Workers[i].UID) ? " WORKING" : " NOT WORKING"), new Vector2(10, 500 + i * 20), TextStyleEnum.NORMAL, TextAlignment.LEFT);
                }

                // The percentages use the sum of all regions: presences of 3 and 1 give 75.00% and
                // 25.00%. Regions at zero are skipped, and a zero total shows nothing.
                var totalPresence = 0;
                for (int i = 0; i < shop.RegionPresence.Length; i++)
                {
                    totalPresence += shop.RegionPresence[i];
                }
                
                for (int i = 0; i < shop.RegionPresence.Length; i++)
                {
                    if (totalPresence > 0 && shop.RegionPresence[i] > 0)
                        BaseGame.DebugStrings.Add((shop.RegionPresence[i] / (double)totalPresence * 100.0D).ToString("N2") + "% chance from " + (RegionRep)i + " (" + shop.RegionPresence[i] + ")");
                }// 100% should be a sum of the values, not max value.
            }


            // The order and patience readout appear only while an order is being served.
            if(currentlyServingOrder != null)
            {
                game.DrawStyledString(currentlyServingOrder.ToString(), new Vector2(10, 20), TextStyleEnum.NORMAL, TextAlignment.CENTER);
                game.DrawStyledString(patienceCounter + "/" + MaxPatience, new Vector2(10, 50), TextStyleEnum.NORMAL, TextAlignment.CENTER);

                if (shop != null)
                {
                    var worker = shop.GetCurrentWorker();
                    if (worker != null)
                    {
                        game.DrawStyledString("Worker Reaction time: " + Shop.GetWorkerReactionTime(this.MaxPatience, worker.GetSpeed()), 
                            new Vector2(BaseGame.GameWindowWidth - 10, 50), TextStyleEnum.NORMAL, TextAlignment.RIGHT);
                    }
                }
            }

            for (int i = 0; i < queuepoints.Count; i++)
            {
                game.DrawStyledString(queuepoints[i].Name + "-" + queuepoints[i].CurrentScriptedBehaviour, new Vector2(BaseGame.GameWindowWidth - 10, 80 + i * 30), TextStyleEnum.NORMAL, TextAlignment.RIGHT);
            }
        }

        /// <summary>
        /// Falls back to Inn when the save data has no shop for ShopID.
        /// </summary>
        internal ShopType GetShopType()
        {
            var shop = GameStatePlayGame.saveData.GetShopForHomeID(ShopID);
            if (shop == null)
                return ShopType.Inn;
            return shop.typeOfShop;
        }

        /// <summary>
        /// Index 0 to 5 maps to Queue1 to Queue6; any other value, including -1 from
        /// QueryQueuePosition for a sim not in the queue, gets Queue6.
        /// </summary>
        internal Point GetQueuePosition(int queuepos)
        {
            switch(queuepos)
            {
                case 0:
                    return Queue1;
                case 1:
                    return Queue2;
                case 2:
                    return Queue3;
                case 3:
                    return Queue4;
                case 4:
                    return Queue5;
                case 5:
                    return Queue6;
                default:
                    return Queue6;
            }
        }

        public void Update()
        {
            // The lookup repeats until a shop is found, then the result is kept.
            if (connectedShop == null)
            {
                connectedShop = GameStatePlayGame.saveData.GetShopForHomeID(ShopID);
            }

            if (connectedShop != null)
            {
                // Nothing below runs unless the player owns the shop or GoodStorePlayerTrial is
                // set.
                if (connectedShop.IsPlayerOwned() || connectedShop.GoodStorePlayerTrial)
                {
                    // An apothecary with an active worker returns early, so the player gets no
                    // interaction prompt and no order details.
                    if (connectedShop.typeOfShop == ShopType.Apothecary)
                    {
                        //if npc is controling it we get out
                        if (connectedShop.HasActiveWorker())
                        {
                            return;
                        }
                    }

                    if (IsPlayerInServingArea())
                    {
                        // The interaction is offered only while a customer request is pending.
                        if (CurrentCustomerRequest != CustomerRequest.NONE)
                        {
                            fakeObject.HomeID = ShopID;
                            GameStatePlayGame.player.InteractAvailable(fakeObject);
                        }
                    }

                    // While an apothecary order is being crafted, standing in MusicArea shows the
                    // player that order's details.
                    if (connectedShop.typeOfShop == ShopType.Apothecary && currentlyServingOrder != null && currentlyServingOrder.Crafting)
                    {
                        if (GameStatePlayGame.player.MovementComp.Location.Intersects(MusicArea))
                        {
                            GameStatePlayGame.player.DisplayOrderDetails(currentlyServingOrder);
                        }
                    }

                    if (GameStatePlayGame.DrawApothDebug && currentlyServingOrder != null)
                    {
                        // AilmentID indexes AilmentLookup directly.
                        BaseGame.DebugStrings.Add("Current ailment is " + GameStatePlayGame.ApothAilmentManager.AilmentLookup[currentlyServingOrder.AilmentID].Tag);
                    }
                }
            }
        }

        /// <summary>
        /// Any overlap of the player's collision box with ServingArea counts.
        /// </summary>
        internal bool IsPlayerInServingArea()
        {
            return ServingArea.Intersects(GameStatePlayGame.player.MovementComp.ActualCollision);
        }

        /// <summary>
        /// Clears the queue and the serving state together, so no customer from before stays queued
        /// or served.
        /// </summary>
        public void OnEnterLevel()
        {
            queuepoints.Clear();
            CurrentCustomerRequest = CustomerRequest.NONE;
            currentlyServingOrder = null;
            currentlyServingSim = null;
        }

        /// <summary>
        /// A sim already queued returns true without a second entry; a new sim is added only while
        /// fewer than six wait, so a seventh gets false.
        /// </summary>
        public bool AssignToQueue(ScriptSim_NPC sim)
        {
            if (queuepoints.Contains(sim))
                return true;

            if (queuepoints.Count < QUEUE_MAX)
            {
                queuepoints.Add(sim);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The serving state is cleared only when the given order is the one being served; a null
        /// order leaves it untouched.
        /// </summary>
        public void RemoveFromQueue(ScriptSim_NPC sim, CustomerOrder order)
        {
            queuepoints.Remove(sim);
            if (order != null && currentlyServingOrder == order)
            {
                ClearCustomerIntent();
            }
        }

        /// <summary>
        /// Returns -1 for a sim not in the queue.
        /// </summary>
        public int QueryQueuePosition(ScriptSim_NPC sim)
        {
            return queuepoints.IndexOf(sim);
        }

        internal void ClearCustomerIntent()
        {
            CurrentCustomerRequest = CustomerRequest.NONE;
            currentlyServingOrder = null;
            currentlyServingSim = null;
        }

        /// <summary>
        /// Sets request, order and sim together; ClearCustomerIntent resets all three.
        /// </summary>
        internal void SetCustomerIntent(CustomerRequest nextRequest, CustomerOrder myOrder, ScriptSim_NPC npc)
        {
            CurrentCustomerRequest = nextRequest;
            currentlyServingOrder = myOrder;
            currentlyServingSim = npc;
        }

        /// <summary>
        /// Maps patience to 1 to 11, truncating: 1000 of 1000 gives 11, 500 gives 6, 950 gives 10
        /// (10.5 cut down), 0 gives 1.
        /// </summary>
        internal int GetPatienceCountdown()
        {
            return (int)((patienceCounter / (double)MaxPatience) * 10 + 1);
        }

        /// <summary>
        /// Hands out the first spot in spotsForWindow not yet claimed and records it in
        /// windowspots; once every spot is claimed, ShopEntryArea's center is returned instead.
        /// </summary>
        internal Point GetWindowPosition(int level)
        {
            for (int i = 0; i < spotsForWindow.Count; i++)
            {
                if (!windowspots.Contains(spotsForWindow[i]))
                {
                    windowspots.Add(spotsForWindow[i]);
                    return spotsForWindow[i];
                }
            }

            return ShopEntryArea.Center;
        }

        /// <summary>
        /// Frees the first claimed spot with matching coordinates so GetWindowPosition can hand it
        /// out again; an unclaimed point changes nothing.
        /// </summary>
        internal void RemovePeerPoint(Point peerPoint)
        {
            for (int i = 0; i < windowspots.Count; i++)
            {
                if (windowspots[i].X == peerPoint.X && windowspots[i].Y == peerPoint.Y)
                {
                    windowspots.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
