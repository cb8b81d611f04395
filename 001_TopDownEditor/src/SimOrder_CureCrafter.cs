/*
 * Runs an apothecary worker through one customer at a time, as a state machine driven by Update.
 * The worker waits for an unaccepted order and chats, then serves a stored cure, gives a placebo,
 * declines, or fetches materials and crafts at a grinding, infusion or distilling station. Most
 * transitions wait for the sim to reach the destination set by the previous state. The transaction
 * prepared while fetching materials is only processed when the worker returns to its starting
 * position to serve. Draw shows the fetched materials and then the crafting progress above the
 * worker.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TopDownEditor.NewUI.Overlays;
using BaseGameMP = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
    internal class SimOrder_CureCrafter : SimOrder
    {
        /// <summary>
        /// States in rough flow order; POWDER, CREAM and POTION share one handler and differ only
        /// in the station used.
        /// </summary>
        public enum CraftingProcess
        {
            WAITING_FOR_CUSTOMER,
            CUSTOMER_CHAT,
            MATERIALS,
            POWDER,
            CREAM,
            POTION,
            SERVE
        }


        private CraftingProcess craftingProcess;
        ScriptSim_NPC npc;

        private PickupableObject makingthis;
        private int craftingcount = 0;
        /// <summary>
        /// Materials taken for the current cure; while non-null they select the materials row in
        /// Draw, and they are cleared on the first counted crafting tick.
        /// </summary>
        private List<Stock> craftingMats;
        /// <summary>
        /// Prepared before crafting and processed in SERVE; while it is null, serving skips payment
        /// and acceptance.
        /// </summary>
        private ShopTransaction resulttransaction;

        
        // Where the worker stands while idle
        private Point startingPosition;
        /// <summary>
        /// Text key spoken once on serving; only the crafting path sets it, and it is cleared once
        /// spoken.
        /// </summary>
        private string ServeLineToSay;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            npc = sim as ScriptSim_NPC;
            sim.moveComp.FacingDirection = new Vector2(0, 1);
            // Captures the destination held at Init as the idle spot the worker returns to after
            // serving or dropping a job.
            startingPosition = sim.Destination;
        }
        
        public override void Update()
        {
            // Craft orders, destination based state system

            switch (craftingProcess)
            {
                case CraftingProcess.WAITING_FOR_CUSTOMER:
                    HandleWaitingForCustomerState();
                    break;
                case CraftingProcess.CUSTOMER_CHAT:
                    HandleCustomerChatState();
                    break;
                case CraftingProcess.MATERIALS:
                    HandleMaterialsState();
                    break;
                case CraftingProcess.POWDER:
                case CraftingProcess.CREAM:
                case CraftingProcess.POTION:
                    HandleCraftingState();
                    break;
                case CraftingProcess.SERVE:
                    HandleServeState();
                    break;
            }
        }
    
        private void HandleWaitingForCustomerState()
        {
            // Default state
            sim.moveComp.FacingDirection = new Vector2(0, 1);

                // Moves on to the chat only once the worker has arrived and there is an unaccepted
                // order; until then it just faces (0, 1).
                if (sim.HasReachedDestination()
                    && sim.visitingShop.ShopData.currentlyServingOrder != null
                    && !sim.visitingShop.ShopData.currentlyServingOrder.Accepted)
                {
                    sim.talkComponent.AddDialogue(
                        GetCachedLine("ApothWorkerIntro"), 2.0);
                    
                    this.craftingProcess = CraftingProcess.CUSTOMER_CHAT;
                }
        }

        private void HandleServeState()
        {
            if (sim.HasReachedDestination())
            {
                sim.moveComp.FacingDirection = new Vector2(0, 1);

                // With both a current order and a prepared transaction, the order is accepted, the
                // item rating raised and the transaction charged to the customer's ID; every
                // arrival, paid or not, then clears the job and returns to waiting.
                if (sim.visitingShop.ShopData.currentlyServingOrder != null && resulttransaction != null)
                {
                    // Event: Cure crafted
                    if (ServeLineToSay != null)
                    {
                        sim.talkComponent.AddDialogue(
                            GetCachedLine(ServeLineToSay), 2.0);

                        // Consumed
                        ServeLineToSay = null;
                    }
                    
                    sim.visitingShop.ShopData.currentlyServingOrder.Accepted = true;
                    sim.visitingShop.RaiseLodeItemRating(resulttransaction.itemRating);
                    sim.visitingShop.ProcessTransaction(resulttransaction, sim.visitingShop.ShopData.currentlyServingOrder.CustomerID);
                }
                
                // Reset states
                craftingcount = 0;
                craftingMats = null;
                makingthis = null;
                resulttransaction = null;
                craftingProcess = CraftingProcess.WAITING_FOR_CUSTOMER;
            }
        }

        private void HandleCraftingState()
        {
            if (sim.HasReachedDestination())
            {
                // Counting happens only at the station, and clearing craftingMats switches Draw
                // from the materials row to the progress display.
                craftingcount++;
                craftingMats = null;

                // Finishes at 100%, e.g. with speed 10 after 1200 − 200 = 1000 ticks at the
                // machine, then walks back to the idle spot to serve.
                if (GetPercentDone() >= 1)
                {
                    sim.Destination = startingPosition;
                    this.craftingProcess = CraftingProcess.SERVE;
                    ServeLineToSay = "ApothWorkerCraftFinished";
                }
            }
        }
        
        /// <summary>
        /// If the order disappears before materials are taken, the job is dropped and the worker
        /// walks back to wait.
        /// </summary>
        private void HandleMaterialsState()
        {
            // Are they still here?
            if (sim.visitingShop.ShopData.currentlyServingOrder == null)
            {
                // Clear state so we don't display the last item and other info
                craftingcount = 0;
                craftingMats = null;
                makingthis = null;
                // Stand around idly
                sim.Destination = startingPosition;
                craftingProcess = CraftingProcess.WAITING_FOR_CUSTOMER;
            } else if (sim.HasReachedDestination())
            {
                // The grab also sets makingthis and, through its out parameter, the next
                // craftingProcess, which the station lookup below reads, so it has to run before
                // that lookup.
                craftingMats = 
                    sim.visitingShop.GrabCraftingMaterialsFromStock(
                        this.npc.stats.GetIntelligence(this.npc.GetCurrentAge(), this.npc.GetSpiritEffect(StatType.INTELLIGENCE)),
                        sim.visitingShop.ShopData.currentlyServingOrder.AilmentID,
                        out makingthis,
                        out this.craftingProcess 
                        );
                 
                // Create a preview of the results
                resulttransaction = 
                    sim.visitingShop.CreateApothTransaction(
                        sim.visitingShop.ShopData.currentlyServingOrder.AilmentID,
                        (int)GameStatePlayGame.ApothRecipeManager.GetCureQuality(makingthis.UniqueID),
                        makingthis.GetMoneyToSell(makingthis.StarRating),
                        GameStatePlayGame.ApothRecipeManager.GetCureRep(makingthis.UniqueID,
                                                          (ShopSpecialisation)sim.visitingShop.Specialisation,
                                                          false,
                                                          makingthis.StarRating));

                // Still need to travel to the machine we're using
                sim.Destination = GameStatePlayGame.FindInteractableOfType(this.GetInteractTypeForCraftingProcess()).GetNavPoint();

                // We couldn't even, because of missing materials!
                if (craftingMats.Count == 0)
                {
                    // With no materials the worker goes home, and the prepared transaction is
                    // discarded.
                    resulttransaction = null;
                    // An empty list overrides both the state set by the out parameter and the
                    // station destination, so the worker walks back and waits.
                    sim.Destination = startingPosition;
                    craftingProcess = CraftingProcess.WAITING_FOR_CUSTOMER;
                }
            }
        }
        
        private void HandleCustomerChatState()
        {
            // The choice is made only once earlier dialogue has finished, so the intro line plays
            // out first; an unhandled value leaves the state unchanged, and the choice is asked
            // again on the next tick.
            if (sim.talkComponent.HasNoDialogue())
            {
                switch (sim.visitingShop.GetWorkerChoiceForCustomer())
                {
                    case ApothWorkerChoice.STORED:
                        sim.talkComponent.AddDialogue(
                            GetCachedLine("ApothWorkerStored"), 2.0);
                        // STORED leaves the destination unchanged, so SERVE proceeds as soon as
                        // HasReachedDestination holds for it.
                        resulttransaction = sim.visitingShop.UseStoredForPatient();
                        this.craftingProcess = CraftingProcess.SERVE;
                        break;
                    case ApothWorkerChoice.CRAFT:
                        sim.talkComponent.AddDialogue(
                            GetCachedLine("ApothWorkerCraft"), 2.0);
                        // Go to the cabinet for materials
                        sim.Destination = GameStatePlayGame.FindInteractableOfType(InteractType.ApothCabinet).GetNavPoint();
                        // Wait until this point
                        this.craftingProcess = CraftingProcess.MATERIALS;
                        break;
                    case ApothWorkerChoice.PLACEBO:
                        sim.talkComponent.AddDialogue(
                            GetCachedLine("ApothWorkerPlacebo"), 2.0);
                        // This path prepares no transaction, so SERVE only resets the job.
                        sim.visitingShop.HandlePlacebo(sim.visitingShop.ShopData.currentlyServingOrder);
                        // Go right to serving
                        this.craftingProcess = CraftingProcess.SERVE;
                        break;
                    case ApothWorkerChoice.SELLER:
                        sim.talkComponent.AddDialogue(
                            GetCachedLine("ApothWorkerSeller"), 2.0);
                        // Declining sends the worker straight back to waiting without preparing
                        // anything.
                        sim.visitingShop.HandleSellerDeclined();
                        this.craftingProcess = CraftingProcess.WAITING_FOR_CUSTOMER;
                        break;
                    case ApothWorkerChoice.VANISHED:
                        this.craftingProcess = CraftingProcess.WAITING_FOR_CUSTOMER;
                        break;
                    default:
                        break;
                }
            }
        }

        
        /// <summary>
        /// Maps the crafting state to its station type; any other state falls back to the grinding
        /// station.
        /// </summary>
        private InteractType GetInteractTypeForCraftingProcess()
        {
            switch (craftingProcess)
            {
                case CraftingProcess.POWDER:
                    return InteractType.ApothecaryGrind;
                case CraftingProcess.CREAM:
                    return InteractType.ApothecaryInfusion;
                case CraftingProcess.POTION:
                    return InteractType.ApothecaryDistill;
            }

            return InteractType.ApothecaryGrind;
        }
        
        internal override void Draw(BaseGameMP game)
        {
            base.Draw(game);
            
            // Materials take priority over the item being made; with summary overlays on, the data
            // goes to the overhead UI and the custom drawing is skipped.
            if (craftingMats != null)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    sim.UIOverhead.SetItem(craftingMats, UIOverhead.ItemDisplay.Normal);
                    
                    return;
                }
                
                for (int j = 0; j < craftingMats.Count; j++)
                {
                    // Icons are 40 pixels apart, starting half of count × 40 left of centre, so
                    // three materials sit at −60, −20 and +20 and bob by up to 4 pixels.
                    var drawPos = new Point(sim.moveComp.Location.Center.X - (craftingMats.Count * 40 / 2) + (j * 40),
                        sim.moveComp.Location.Y - 55 +
                        (int)(Math.Sin(BaseGameMP.gametime.TotalGameTime.TotalSeconds * 5) * 4));
                    MonoProtoFramework.UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, drawPos);
                    MonoProtoFramework.UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
                        craftingMats[j].GetItemSprite(), drawPos);
                }
            }
            else if (makingthis != null)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    sim.UIOverhead.SetItem(makingthis.UniqueID, UIOverhead.ItemDisplay.CountUp, (float)GetPercentDone());
                    
                    return;
                }
                
                MonoProtoFramework.UI_Helpers.DrawItemBeingMade(game, 
                    new Point(sim.moveComp.Location.Center.X,
                    sim.moveComp.Location.Y - 55), makingthis.GetInGameSprite(), (float)GetPercentDone());
            }
        }

        
        /// <summary>
        /// Debug label naming the item, drawn 50 pixels below the worker's screen position.
        /// </summary>
        internal override void DrawShopDebug(BaseGameMP game)
        {
            if (makingthis != null)
            {
                game.DrawStringInBox(
                    "Making " + makingthis.Name,
                    game.ConvertToScreenSpace(this.sim.moveComp.Centre) + new Vector2(0, 50),
                    Color.White,
                    Color.Black * 0.4f,
                    5,
                    null);
            }
        }
        
        
        
        /// <summary>
        /// Counted ticks over 1200 minus twenty times the speed stat, e.g. 500 of 1000 at speed 10
        /// is 0.5.
        /// </summary>
        private double GetPercentDone()
        {
            return ((double)craftingcount/(1200-(npc.stats.GetSpeed(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.SPEED),100)*20)));
        }
    }
}
