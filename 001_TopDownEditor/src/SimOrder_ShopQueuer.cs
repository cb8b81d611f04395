/*
 * Base order for a customer visiting a shop. The sim walks to the shop entry, rings the bell on
 * entering and joins the shop's queue. It then waits to be served while the shop-wide patience
 * counter runs down, and finally leaves through the level exit or pops the order. Update tracks
 * queue shifts and entry on every update, while the per-state step runs only once the sim has
 * reached its current destination. Subclasses supply the reaction to the served choice and can
 * hook the pre-queue, waiting and leaving steps.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;

namespace TopDownEditor
{
    abstract class SimOrder_ShopQueuer : SimOrder
    {
        /// <summary>
        /// Phases the order moves through. It starts at REACHING_STORE, which has no case in the
        /// arrival switch, so nothing happens there until the bell rings.
        /// </summary>
        protected enum OrderState
        {
            REACHING_STORE,
            CUSTOMPREQUEUE,
            QUEUING,
            WAITING_SERVICE,
            WAITING_CHOICE_END,
            WAIT_FOR_LINE,
            LEAVING
        }

        /// <summary>
        /// Set once on entering the shop, so the entry step runs only once and the closed-shop
        /// check applies afterwards.
        /// </summary>
        bool bellRung;
        /// <summary>
        /// Queue slot, where -1 means not queued and slot 0 is at the front.
        /// </summary>
        private int currentQueuePos = -1;
        protected int CurrentQueuePos { get { return currentQueuePos; } }

        protected OrderState state;
        protected Shop shop;
        protected CustomerOrder myOrder;
        protected ScriptSim_NPC npc;
        public bool PopAfterComplete;

        protected bool ImmediatelyLeave = true;
        /// <summary>
        /// The shop's patience counter and its maximum are reset to this value when this customer
        /// reaches the front.
        /// </summary>
        protected int PATIENCE = 1000;
        protected bool leaveOnShopClosed = true;
        protected bool usePatienceCountdown = true;
        private int queueTime = 0;

        public SimOrder_ShopQueuer(Shop inShop, CustomerOrder inOrder)
        {
            shop = inShop;
            // Shows a red banner when a shop on the current map has no shop data.
            if (shop.ShopData == null && inShop.LevelID == GameStatePlayGame.GetCurrentMapID())
                MonoProtoFramework.BaseGame.AddBanner("Crash waiting to happen due to blank data in " + inShop.LevelID, Color.Red);
            myOrder = inOrder;
        }
        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            npc = sim as ScriptSim_NPC;

            // Stops the player from halting the sim while it shops; cleanup turns this back on.
            sim.SetStopByPlayerTarget(false);

            sim.talkComponent.relativePosition = new Point(60, 20);
            if (myOrder != null)
                myOrder.SetupCustomer(sim);
        }

        protected override void InternalCleanup()
        {
            base.InternalCleanup();

            sim.SetStopByPlayerTarget(true);

            // Leaves the queue on cleanup if a slot was ever assigned.
            if (currentQueuePos != -1)
            {
                shop.ShopData.RemoveFromQueue(npc, myOrder);
            }
        }
        public override SimActivity GetActivity()
        {
            return SimActivity.SHOPPING;
        }
        internal override int GetLevelForOrder()
        {
            return shop.LevelID;
        }
        internal override void UpdateWhileMoving()
        {

        }
        public override void Update()
        {
            if (state != OrderState.LEAVING && state != OrderState.CUSTOMPREQUEUE)
            {
                // Behind the front, the slot is re-read on each update. When it changes, the old
                // route is dropped and the sim walks to the new slot. The front slot is not
                // re-read.
                if (currentQueuePos > 0)
                {
                    int q = shop.ShopData.QueryQueuePosition(npc);
                    if(q != -1 && q != currentQueuePos)
                    {
                        currentQueuePos = q;
                        sim.moveComp.ClearRoute();
                        sim.Destination = shop.ShopData.GetQueuePosition(q);
                    }
                }
                else if (currentQueuePos == -1)
                {
                    // Until the sim is queued, its target is the centre of the entry area.
                    sim.Destination = shop.ShopData.ShopEntryArea.Center;
                }
                if(bellRung && !shop.Open && leaveOnShopClosed)
                {
                    sim.talkComponent.OverrideDialogue(GetCachedLine("SHOP_CLOSED"), 2);
                    HandleLeaving();
                }
            }

            // Entry is only checked on maps that have shops.
            if (GameStatePlayGame.currentMap.shopsInLevel.Count > 0)
            {
                // On the first overlap of the sim's location with the entry area, a closed shop
                // turns the sim away when leaveOnShopClosed is set. Otherwise the bell rings, the
                // entry is logged, the bell sound plays if the sim is on screen, and the sim joins
                // the queue.
                if (!bellRung && shop.ShopData.ShopEntryArea.Intersects(sim.moveComp.Location))
                {
                    if (!shop.Open && leaveOnShopClosed)
                    {
                        sim.talkComponent.OverrideDialogue(GetCachedLine("SHOP_CLOSED"), 2);
                        HandleLeaving();
                    }
                    else
                    {
                        bellRung = true;
                        sim.ClearDestination();
                        GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_SIM_ENTEREDSHOP, npc.UniqueID, (int)shop.typeOfShop, int.MaxValue, int.MaxValue, int.MaxValue);
                        if (sim.IsOnScreen())
                            MonoProtoFramework.SoundManager.PlayTracked("ShopBell", sim.moveComp.Location.Center.ToVector2());
                        state = OrderState.QUEUING;

                        HandleEnteredShop();
                    }
                }
                
            }
            if (sim.HasReachedDestination())
            {
                HandlePlayerOwnedShopUpdate();
            }
        }

        protected virtual void HandleEnteredShop()
        {
            // A refused queue assignment is treated as a queue too long to join.
            if (shop.ShopData.AssignToQueue(npc))
            {
                currentQueuePos = shop.ShopData.QueryQueuePosition(npc);
                if (currentQueuePos != -1)
                {
                    sim.Destination = shop.ShopData.GetQueuePosition(currentQueuePos);
                }
            }
            else
            {
                {
                    sim.talkComponent.OverrideDialogue(GetCachedLine("LONG_QUEUE"), 2);
                    ReactToLongQueue();
                    HandleLeaving();
                }
            }
        }

        protected virtual void ReactToLongQueue(){ }

        /// <summary>
        /// Always gives up the queue place first. PopAfterComplete removes the order at once;
        /// otherwise the sim heads for the level exit, and the LEAVING state removes it on arrival.
        /// </summary>
        protected void HandleLeaving()
        {
            shop.ShopData.RemoveFromQueue(npc, myOrder);
            if (PopAfterComplete)
                sim.BrainOrders.RemoveAndCleanup<SimOrder_ShopQueuer>(this);
            else
            {
                sim.Destination = GameStatePlayGame.FindLevelExit();
                state = OrderState.LEAVING;
            }
        }

        private void HandlePlayerOwnedShopUpdate()
        {
            switch (state)
            {
                case OrderState.CUSTOMPREQUEUE:

                    HandleCustomPreQueue();

                    break;
                    
                case OrderState.QUEUING:

                    // Slot 0 means the sim is served next. A slot of -1 means it was dropped from
                    // the queue, which is handled as a long queue.
                    if (shop.ShopData.QueryQueuePosition(npc) == 0)
                    {
                        ReactToFirstInLine();
                    }
                    else if(shop.ShopData.QueryQueuePosition(npc) == -1)
                    {
                        sim.talkComponent.OverrideDialogue(GetCachedLine("LONG_QUEUE"), 2);
                        ReactToLongQueue();
                        HandleLeaving();
                    }
                    else
                    {
                        sim.moveComp.TurnToFaceObject(shop.ShopData.ServingArea.Center.ToVector2());

                        // Counts arrival-step updates. At 500, a customer four or more places back
                        // complains once; at 1000, the counter resets and the speech bubble is
                        // cleared.
                        queueTime++;
                        if (queueTime % 1000 == 0) //should take ~17 seconds
                        {
                            queueTime = 0;
                            CachedGroup = "";
                            sim.talkComponent.ClearDialogue();
                        }else if(queueTime == 500 && usePatienceCountdown && shop.ShopData.QueryQueuePosition(npc) >= 4)
                        {
                            sim.talkComponent.OverrideDialogue(GetCachedLine("QUEUE_WAIT"), 2);
                        }
                    }

                    break;

                case OrderState.WAITING_SERVICE:

                    HandleCustomWaitingService();
                    sim.moveComp.TurnToFaceObject(shop.ShopData.ServingArea.Center.ToVector2());

                    // The awaiting-service line is re-issued on every update while waiting.
                    sim.talkComponent.OverrideDialogue(GetAwaitingServiceLine(), 2);
                    if (usePatienceCountdown)
                    {
                        // Patience drops by one on each update. If the shop's specialisation
                        // patience perk is active, it only drops on odd counter values, so from
                        // 1000 it lasts about 2000 updates instead of 1000.
                        if (shop.GetSpecialisation() == ShopSpecialisation.None || !GameStatePlayGame.saveData.PlayerData.shopData.HasSpecialisationPatiencePerkActive(shop.GetSpecialisation())
                            || GameStatePlayGame.Counter % 2 != 0)
                            shop.ShopData.patienceCounter--;
                    }

                    // The player's accept or decline moves the order on to the choice end, but the
                    // patience check below still runs on this update.
                    if(myOrder.Accepted || myOrder.Declined)
                        state = OrderState.WAITING_CHOICE_END;

                    if (usePatienceCountdown && shop.ShopData.patienceCounter <= 0)
                    {
                        ReactToPatienceRunOut();
                    }

                    break;

                case OrderState.WAITING_CHOICE_END:


                    // The outcome is only processed while the player is in free move or a worker
                    // stands at the counter. The log records 1 for accepted and 0 for declined.
                    if (GameStatePlayGame.player.IsPlayerMode(PlayerMode.FreeMove) || shop.HasActiveWorkerAtCounter())
                    {
                        GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_SIM_SERVED, npc.UniqueID, (int)shop.typeOfShop, myOrder.Accepted ? 1 : 0, int.MaxValue, int.MaxValue);
                        ReactToChoiceEnd();

                        // With ImmediatelyLeave off, the sim waits in WAIT_FOR_LINE until its
                        // dialogue is empty before leaving.
                        if (ImmediatelyLeave)
                        {
                            HandleLeaving();
                        }
                        else
                            state = OrderState.WAIT_FOR_LINE;
                    }

                    break;

                case OrderState.WAIT_FOR_LINE:

                    if (sim.talkComponent.HasNoDialogue())
                        HandleLeaving();
                    break;

                case OrderState.LEAVING:

                    // Runs once the exit is reached, then removes the temporary sim.
                    HandleCustomOnLeave();
                    SimManager.RemoveTemporarySim(sim);

                    break;
            }
        }
        protected virtual void HandleCustomWaitingService() { }
        protected virtual void HandleCustomOnLeave() { }
        /// <summary>
        /// The default pre-queue step goes straight to queuing.
        /// </summary>
        protected virtual void HandleCustomPreQueue() { state = OrderState.QUEUING; }
        protected abstract void ReactToChoiceEnd();

        protected virtual string GetAwaitingServiceLine() { return GetCachedLine("COMPLETE_ORDER_AWAITING_SERVICE"); }
        protected virtual void ReactToFirstInLine()
        {
            GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_SIM_FIRSTINLINE, npc.UniqueID, (int)shop.typeOfShop, int.MaxValue, int.MaxValue, int.MaxValue);
            // Patience is stored on the shop, not the customer, so it is reset for whoever reaches
            // the front.
            shop.ShopData.patienceCounter = PATIENCE;
            shop.ShopData.MaxPatience = PATIENCE;
            state = OrderState.WAITING_SERVICE;
        }
        protected virtual void ReactToPatienceRunOut()
        {
            // Clears the shop's customer intent only if it still refers to this order. It then
            // applies the reputation penalty from the shop balance and leaves.
            if (shop.ShopData.currentlyServingOrder == this.myOrder)
                shop.ShopData.ClearCustomerIntent();

            //apply factored rep loss
            shop.ProcessTransaction(new ShopTransaction {rep = GameStatePlayGame.shopBalance.RepForBSPatienceOut, item = -5, price = 0, quantity = 1 }, myOrder.CustomerID);

            sim.talkComponent.OverrideDialogue(GetCachedLine("PATIENCE_RAN_OUT"), 2);
            HandleLeaving();
        }

        internal override void DrawShopDebug(MonoProtoFramework.BaseGame game)
        {
            if (sim.IsOnScreen())
            {
                game.DrawStringInBox((shop.Name + "-" + state.ToString()), game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f, 5);
            }
        }

        internal override void Draw(MonoProtoFramework.BaseGame game)
        {
            // The patience display appears only while waiting for service with patience enabled
            // and the NewUI General setting off. Debug mode shows the raw counter; otherwise a
            // sprite is drawn with the countdown text offset by 27 and 28 pixels.
            if (!NewUI.Settings.General && state == OrderState.WAITING_SERVICE && usePatienceCountdown){
                if (GameStatePlayGame.DrawDebug)
                    game.DrawStringInBox(shop.ShopData.patienceCounter.ToString(), sim.moveComp.Location.Location.ToVector2() + new Vector2(0, 60), Color.White, Color.Black * 0.4f, 5);
                else
                {
                    MonoProtoFramework.UI_Helpers.DrawSpriteAndGetDrawnSize(game, 6165, new Point(sim.moveComp.Location.Location.X, sim.moveComp.Location.Location.Y));

                    game.DrawStyledString(shop.ShopData.GetPatienceCountdown().ToString(),
                        new Vector2(sim.moveComp.Location.Location.X + 27, sim.moveComp.Location.Location.Y + 28), MonoProtoFramework.TextStyleEnum.SMALLER_BLACK_OUTLINED, MonoProtoFramework.GUI.TextAlignment.CENTRE);
                }
            }
        }

    }
}
