/*
 * Sends a sim from shop to shop on one level. Update gathers the level's saved shops on first use,
 * then walks the sim to the chosen shop's in-store point with pathfinding. On arrival it calls
 * GetNextShoppingPointToVisit, which rolls a new shop. That call may push a shop-specific order on
 * top of the sim's orders, marked PopAfterComplete. The two visited flags allow at most one
 * blacksmith order and one apothecary visit per instance of this order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
namespace TopDownEditor
{
    public class SimOrder_Shopping : SimOrder
    {
        bool blacksmithVisited = false;
        bool apothVisited = false;
        /// <summary>
        /// Index into shops of the current target; -1 until the first pick.
        /// </summary>
        int shop = -1;
        public int Distance = 15;
        List<Shop> shops = new List<Shop>();

        public SimOrder_Shopping() : base()
        {
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject);
            // Next(100) < 80 holds for 80 of the 100 values, so only about one sim in five can
            // become an apothecary patient.
            apothVisited = BaseGame.randgenerator.Next(100) < 80;
        }

        void PopulateShops()
        {
            // Shops are only gathered while the loaded map is the order's level; otherwise shops
            // stays empty and Update retries every frame.
            if (GameStatePlayGame.GetCurrentMapID() == GetLevelForOrder())
            {
                shops = new List<Shop>();
                for (int i = 0; i < GameStatePlayGame.saveData.SavedShops.Count; i++)
                {
                    if (GameStatePlayGame.saveData.SavedShops[i].LevelID == sim.CurrentLevel)
                        shops.Add(GameStatePlayGame.saveData.SavedShops[i]);
                }
                if (shops.Count > 0)
                {
                    GetNextShoppingPointToVisit();
                }
            }
        }

        void GetNextShoppingPointToVisit()
        {
            // With an empty list Next(0) returns 0, and the loop below repopulates instead of
            // indexing.
            shop = BaseGame.randgenerator.Next(shops.Count);

            while (shops.Count == 0)
            {
                PopulateShops();
                return;
            }

            // Rerolls until a non-blacksmith shop comes up. If every shop on the level is a
            // blacksmith and it has been visited, nothing is picked.
            if (blacksmithVisited && !shops.Exists(s => s.typeOfShop != ShopType.Blacksmith))
                return;
            while (shops[shop].typeOfShop == ShopType.Blacksmith && blacksmithVisited)
            {
                shop = BaseGame.randgenerator.Next(shops.Count);
            }
            if (shops[shop].typeOfShop == ShopType.Blacksmith && !blacksmithVisited)
            {
                // If an order already exists under the sim's first character name, nothing new is
                // pushed; only a new order counts toward hourlyCustomers. Either way the
                // blacksmith is marked visited.
                var order = shops[shop].HasExistingOrder(sim.AnimComp.GetFirstCharacterInfo().Name);

                if (order == null)
                {
                    order = shops[shop].CreateRandomBlacksmithOrder();
                    order.SetupCustomer(sim);
                    SimOrder_BlacksmithCustomer go = new SimOrder_BlacksmithCustomer(shops[shop], order);
                    go.PopAfterComplete = true;
                    shops[shop].hourlyCustomers++;
                    sim.BrainOrders.PushTopOrder(go);
                }
                blacksmithVisited = true;
            }
            else if (shops[shop].typeOfShop == ShopType.GoodsStore)
            {
                //10% chance to be an animal browser
                if (BaseGame.randgenerator.Next(100) < 10 && shops[shop].FindPetPodiumsToBrowse() != null)
                {
                    SimOrder_GoodStoreAnimalBrowser go = new SimOrder_GoodStoreAnimalBrowser(shops[shop]);
                    go.PopAfterComplete = true;
                    sim.BrainOrders.PushTopOrder(go);
                }
                //30% chance to be a window shopper
                else if (BaseGame.randgenerator.Next(100) < 30)
                {
                    SimOrder_GoodStoreWindowShopper go = new SimOrder_GoodStoreWindowShopper(shops[shop]);
                    go.PopAfterComplete = true;
                    sim.BrainOrders.PushTopOrder(go);
                }
                else
                {
                    // With pet podiums available the split is 10% animal browser, 27% window
                    // shopper (0.9 × 0.3) and 63% customer; only customers count toward
                    // hourlyCustomers.
                    SimOrder_GoodStoreCustomer go = new SimOrder_GoodStoreCustomer(shops[shop]);
                    go.PopAfterComplete = true;
                    sim.BrainOrders.PushTopOrder(go);
                    shops[shop].hourlyCustomers++;
                }
            }
            else if (shops[shop].typeOfShop == ShopType.Apothecary && !apothVisited && shops[shop].Open)
            {
                // Only an open, unvisited apothecary takes a patient; otherwise, as with any other
                // shop type, the shop just becomes the next walk target.
                SimOrder_Patient go = new SimOrder_Patient(shops[shop]);
                sim.SetCustomerOrder(shops[shop].SetupOrderForApothShop());
                go.PopAfterComplete = true;
                sim.BrainOrders.PushTopOrder(go);
                apothVisited = true;
            }
        }

        internal override int GetLevelForOrder()
        {
            // The level follows the region of the sim's associated level; unlisted regions fall
            // back to the same level as VALE.
            switch (GameStatePlayGame.Overview.GetRegionForLevel(sim.AssociatedLevel))
            {
                case RegionRep.VALE:
                    return 2;
                case RegionRep.SUMMERDOWN:
                    return 21;
                case RegionRep.MELLOWFIELDS:
                    return 27;
                case RegionRep.NONE:
                case RegionRep.WOEMARSH:
                case RegionRep.PINEHAVEN:
                case RegionRep.TIRNANOG:
                case RegionRep.EVERGREEN:
                case RegionRep.BRIAR:
                case RegionRep.VOIDE:
                default:
                    {

                        return 2;
                    }
            }
        }

        public override SimActivity GetActivity()
        {
            return SimActivity.SHOPPING;
        }

        public override string ToString()
        {
            // Guards against the -1 start value and against an index beyond a shorter list.
            if (shops.Count > shop && shop != -1)
                return "Shopping At " + shops[shop].Name;
            else
                return "Shopping";
        }

        internal override void DrawShopDebug(BaseGame game)
        {
            // Labels the sim with its shop index, 50 pixels below its centre in screen space.
            game.DrawStringInBox("Shop " + shop.ToString(), game.ConvertToScreenSpace(sim.moveComp.Centre) + new Vector2(0, 50), Color.White, Color.Black * 0.4f, 5, null);
        }

        internal override void Draw(BaseGame game)
        {
            // The target marker and line are drawn only in the Shopper debug mode.
            if (GameStatePlayGame.DebugDrawMode == DisplayedDebugInfo.Shopper)
                DrawDebug(game);
        }
        internal override void DrawDebug(BaseGame game)
        {
            if (shops.Count > shop && shop != -1)
            {
                game.DrawColoredRectangle(new Rectangle(shops[shop].ShopData.instorePoint, new Point(4, 4)), Color.Plum);
                game.DrawLine(Color.White, sim.moveComp.Centre, shops[shop].ShopData.instorePoint.ToVector2());
            }
        }

        public override void Update()
        {
            if (shops.Count == 0)
            {
                PopulateShops();
                return;
            }
            // Acts as an if: the sim keeps pathing while both its X and Y differ from the in-store
            // point and it has not reached its destination. Once either coordinate matches or the
            // destination is reached, the next shop is chosen.
            while ((sim.moveComp.ActualCollision.X != shops[shop].ShopData.instorePoint.X &&
                sim.moveComp.ActualCollision.Y != shops[shop].ShopData.instorePoint.Y) && !sim.HasReachedDestination())
            {
                sim.Move(shops[shop].ShopData.instorePoint.X, shops[shop].ShopData.instorePoint.Y, SimMovementPathingType.Pathfinding);
                return;
            }
            GetNextShoppingPointToVisit();
        }
    }
}
