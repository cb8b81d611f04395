/*
 * Drives a blacksmith NPC through a crafting loop. When idle it asks the visiting shop for an item
 * to make, then walks between the furnace, cooling, heating, anvil and grinding spots while a tick
 * counter runs, and finally hands the result to the shop. The counter only advances while the sim
 * stands at its current destination. One speed-based threshold decides both when crafting ends and
 * the progress fraction drawn overhead. On completion all job state resets, so the next Update
 * picks a new item.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Newtonsoft.Json;
using BaseGame = MonoProtoFramework.BaseGame;

namespace TopDownEditor
{
    internal class SimOrder_BlacksmithCrafter : SimOrder
    {
        ScriptSim_NPC npc;

        /// <summary>
        /// Item currently being made; null means there is no job, and Update's first branch then
        /// tries to fetch one.
        /// </summary>
        private PickupableObject makingthis;
        /// <summary>
        /// Ticks spent at the station for the current job; it drives both the phase changes and the
        /// completion check.
        /// </summary>
        private int craftingcount = 0;

        private CraftingProcess craftingProcess;

        public override SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            // Null if the sim is not a ScriptSim_NPC; stats and the visiting shop are read through
            // this reference.
            npc = sim as ScriptSim_NPC;
            sim.moveComp.FacingDirection = new Vector2(0, 1);
        }
        public override void Update()
        {
            // The tick that picks up a job returns early, so counting starts on the next Update;
            // with no job the sim still walks to the furnace and says why it is idle.
            if (makingthis == null)
            {
                makingthis = this.sim.visitingShop.GetThingForCrafterToMake();
                // Set initial destination to furnace
                sim.Destination = UI_BlacksmithCrafting.GetFurnacePlayerPos(npc.visitingShop) + new Point(64);

                if (makingthis == null)
                {
                    if (!this.sim.visitingShop.HasAnyMaterialStocked())
                    {
                        this.sim.talkComponent.AddDialogue(TextManager.GiveMeTextFromSingleLineGroup("BlacksmithCrafter_NoOre",sim), 2.0);
                    }
                    else
                    {
                        this.sim.talkComponent.AddDialogue(TextManager.GiveMeTextFromSingleLineGroup("BlacksmithCrafter_NoCraftingToDo",sim), 2.0);
                    }
                    
                    return;
                }
                else
                {
                    // Clear cached texts if anything
                    sim.talkComponent.ClearDialogue();
                    return;
                }
            }

            // Walking time is excluded: the counter only grows on ticks where the sim has arrived.
            if (sim.HasReachedDestination())
            {
                // Only count while at the station
                craftingcount++;
            }

            // Phases advance after 200, 400, 600 and 800 counted ticks and set their destination
            // again on every tick; GRIND has no exit of its own and lasts until the completion
            // check resets the loop.
            switch (craftingProcess)
            {
                case CraftingProcess.FURNACE:
                    sim.Destination = UI_BlacksmithCrafting.GetFurnacePlayerPos(npc.visitingShop) + new Point(64);

                    if (craftingcount > 200)
                    {
                        craftingProcess = CraftingProcess.COOL;
                    }
                    break;
                case CraftingProcess.COOL:
                    sim.Destination = UI_BlacksmithCrafting.GetCoolPlayerPos(npc.visitingShop) + new Point(64);

                    if (craftingcount > 400)
                    {
                        craftingProcess = CraftingProcess.HEAT;
                    }
                    break;
                case CraftingProcess.HEAT:
                    sim.Destination = UI_BlacksmithCrafting.GetHeatPlayerPos(npc.visitingShop) + new Point(64);

                    if (craftingcount > 600)
                    {
                        craftingProcess = CraftingProcess.ANVIL;
                    }
                    break;
                case CraftingProcess.ANVIL:
                    sim.Destination = UI_BlacksmithCrafting.GetAnvilPlayerPos(npc.visitingShop) + new Point(64);

                    if (craftingcount > 800)
                    {
                        craftingProcess = CraftingProcess.GRIND;
                    }
                    break;
                case CraftingProcess.GRIND:
                    sim.Destination = UI_BlacksmithCrafting.GetGrindPlayerPos(npc.visitingShop) + new Point(64);
                    
                    break;
            }

            // Finished crafting -- faster workers finish sooner
            if (craftingcount > 1500 - (npc.stats.GetSpeed(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.SPEED),100) * 20) )
            {
                // The result might be converted to another item
                makingthis = npc.visitingShop.HandleBlacksmithCraftingEnd(makingthis,
                    npc.visitingShop.GetCurrentWorkerAlt().GetAccuracy(),
                    npc.visitingShop.GetCurrentWorkerAlt().GetStrength(),
                    npc.talkComponent);

                // HandleBlacksmithCraftingEnd may return a different item or null, and a null
                // result still resets the job; a finished item goes to order stock when an open
                // order needs that ID, otherwise to shelf stock.
                if (makingthis != null)
                {
                    if (npc.visitingShop.NeedItemForOrder(makingthis.UniqueID))
                    {
                        // Don't create in inventory, add straight to the shop for fulfilling orders
                        npc.visitingShop.AddStock(Shop.StockType.Order, makingthis.UniqueID, makingthis.StarRating);
                    }
                    else
                    {
                        // Add to a free space on a shelf as usual
                        npc.visitingShop.AddStock(Shop.StockType.Shelf, makingthis.UniqueID, makingthis.StarRating);
                    }

                    npc.visitingShop.MadeItem(npc.visitingShop.GetCurrentWorkerAlt());
                }

                // With makingthis cleared, the next Update requests a new job, which starts again
                // at the furnace with a zero count.
                craftingProcess = CraftingProcess.FURNACE;
                craftingcount = 0;
                makingthis = null;
            }
        }

        /// <summary>
        /// Draws only during a job. With summary overlays on, it hands the item and its progress to
        /// the overhead UI and stops; otherwise it draws a frame sprite about 55 pixels above the
        /// sim that bobs by up to 4 pixels, a black-tinted copy over it, and the item icon.
        /// </summary>
        internal override void Draw(BaseGame game)
        {
            if (makingthis != null)
            {
                if (NewUI.Settings.OverlaySummaryNPC)
                {
                    sim.UIOverhead.SetItem(makingthis.UniqueID, NewUI.Overlays.UIOverhead.ItemDisplay.CountUp, (float)GetPercentDone());
                    
                    return;
                }
                
                // How far along in the order being completed
                Point drawPos =  new  Point(sim.moveComp.Location.Center.X,
                    sim.moveComp.Location.Y - 55 + (int)(Math.Sin(BaseGame.gametime.TotalGameTime.TotalSeconds * 5) * 4));

                Point halfTheSize = UI_Helpers.DrawCenteredSpriteAndGetDrawnSize(game, 6183, drawPos);

                // Progress sets both the source offset and the height of the black copy. With a
                // returned size Y of 40 and 50% done, the source starts 10 pixels lower and is 10
                // tall; it is drawn at double height and 20 pixels down, so less of the frame is
                // covered as work advances.
                Rectangle CutOffRect = new Rectangle(
                    BaseGame.allSprites.sprites[6183].sourcerect.X, 
                    BaseGame.allSprites.sprites[6183].sourcerect.Y + (int)(GetPercentDone() * halfTheSize.Y/2) , 
                    BaseGame.allSprites.sprites[6183].sourcerect.Width, 
                    halfTheSize.Y/2- (int)(GetPercentDone() * halfTheSize.Y/2));

                // Display the item to fill the bar - draw a wider and smaller section
                Rectangle justSpriteSheetPos = SpriteSheets.GetSource(6183, SpriteTypes.Standard);
                SpriteSheets.DrawFrame(6183, SpriteTypes.Standard,
                    new Rectangle(drawPos - (halfTheSize / new Point(2))
                                          + new Point(0, (int)(GetPercentDone() * halfTheSize.Y)),
                        CutOffRect.Size * new Point(2)),
                    Color.Black,
                    0,
                    null,
                    SpriteEffects.None,
                    SeasonEnum.NONE,
                    true,
                    new Rectangle(0, (int)(GetPercentDone() * halfTheSize.Y/2),
                        justSpriteSheetPos.Width,
                        halfTheSize.Y/2- (int)(GetPercentDone() * halfTheSize.Y/2)));

                UI_Helpers.DrawCenteredExpandedSpriteAndGetDrawnSize(game,
                    makingthis.GetInGameSprite(),
                    drawPos - new Point(0,6));
            }
        }

        /// <summary>
        /// Counted ticks over 1500 minus twenty times the speed stat, e.g. speed 10 gives a
        /// 1300-tick job, where 650 ticks is 0.5; any speed above 35 ends the job before the switch
        /// into GRIND.
        /// </summary>
        private double GetPercentDone()
        {
            return ((double)craftingcount / (1500 - (npc.stats.GetSpeed(npc.GetCurrentAge(), npc.GetSpiritEffect(StatType.SPEED),100) * 20)));
        }
        
        
        /// <summary>
        /// Phases in visit order; Update maps each one to a station position offset by 64 pixels on
        /// both axes.
        /// </summary>
        enum CraftingProcess
        {
            FURNACE,
            COOL,
            HEAT,
            ANVIL,
            GRIND
        }
    }
}
