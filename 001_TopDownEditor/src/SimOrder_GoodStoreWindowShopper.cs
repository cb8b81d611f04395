/*
 * Drives a sim that walks to a shop window, lingers, and then either becomes a shop customer or
 * walks away. Init stores the sim's first-choice loot table and sends it to a window position
 * taken from the shop data. Update counts down while the sim stands there. When the count runs
 * out, the window spot is released and shop.DoesWindowShopperConvert decides the outcome from the
 * loot table. PopAfterComplete is passed on to the customer order and also picks how a non-buyer
 * exits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;

namespace TopDownEditor
{
    class SimOrder_GoodStoreWindowShopper : SimOrder
    {
        Point peerPoint;
        Shop shop;
        int firstChoiceLootTable;
        public bool PopAfterComplete;

        /// <summary>
        /// Updates spent at the window. The decision fires on the update where the count drops
        /// below zero, which is the 101st update from 100.
        /// </summary>
        int pausecount = 100;

        public override SimActivity GetActivity() { return SimActivity.SHOPPING; }

        public SimOrder_GoodStoreWindowShopper(Shop inShop)
        {
            shop = inShop;            
        }

        internal override int GetLevelForOrder()
        {
            return shop.LevelID;
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);

            firstChoiceLootTable = sim.GetFirstChoiceLootTable();

            peerPoint = shop.ShopData.GetWindowPosition(shop.LevelID);
            // The shopper walks to the window first; Update keeps re-sending the sim there until
            // it arrives.
            sim.Destination = peerPoint;
        }

        public override string ToString()
        {
            return "Windowshopper";
        }

        public override void Update()
        {
            if (sim.HasReachedDestination())
            {
                --pausecount;
                if (pausecount < 0)
                {
                    // They go inside, move the next position forward
                    shop.ShopData.RemovePeerPoint(peerPoint);

                    if (shop.DoesWindowShopperConvert(firstChoiceLootTable))
                    {
                        // Go inside & browse
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_GOINSIDE", sim), 2.0);

                        bool chooseWindowDisplay = false;
                        // With the perk, a roll from 0 to 99 below peoplePerson1WindowDisplayBuyer
                        // sends the customer to the window display. A setting of 25, for example,
                        // gives a 25% chance.
                        if (shop.HasPerk(ShopPerk.GS_PeoplePerson) && BaseGame.randgenerator.Next(100) < GameStatePlayGame.shopBalance.peoplePerson1WindowDisplayBuyer)
                        {
                            chooseWindowDisplay = true;

                            // Record play for achievement
                            GameStatePlayGame.log.AddEntry(LogEntryType.SHOP_PERK_TRIGGERED, 16, shop.HomeID);
                        }
                        sim.SetScriptedBehaviour(new SimOrder_GoodStoreCustomer(shop) { PopAfterComplete = PopAfterComplete, chooseWindowDisplay = chooseWindowDisplay });
                    }
                    else
                    {
                        // Shop but don't buy. Stay outside then
                        sim.talkComponent.OverrideDialogue(TextManager.GiveMeRandomTextFromGroup("GS_STAYOUTSIDE", sim), 2.0);

                        // With PopAfterComplete set, this order is simply removed from the sim's
                        // order stack. Otherwise it is replaced by an order that leaves the level.
                        if(PopAfterComplete)
                        {
                            sim.BrainOrders.RemoveAndCleanup(this);
                        }
                        else
                        {
                            sim.SetScriptedBehaviour(new SimOrder_TemporarySimLeaveLevel());
                        }                        
                    }
                }
            }
            else if(pausecount > 0)
            {
                sim.Destination = peerPoint;
            }            
        }

        internal override void DrawShopDebug(BaseGame game)
        {
            // Debug label. It shows the countdown while at the window, "Leaving" when the count is
            // exactly zero, and otherwise "Reaching window".
            if (sim.HasReachedDestination() && pausecount > 0)
                game.DrawStringInBox("WindowShopper " + pausecount, game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f, 5);
            else if (pausecount == 0)
                game.DrawStringInBox("Leaving", game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f, 5);
            else
                game.DrawStringInBox("Reaching window", game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f, 5);
        }        
    }
}
