/*
 * Builds the result screen shown when a forging run ends. It rates the forged item from ore,
 * durability and optional sharpness, works out how many copies the run yields, and lays out the
 * hanging holder, stars and title. All of this happens once in the constructor, which also records
 * the mould type for the next run's bonus check and fires the forge achievement and crafted event.
 * The destination the player picks (inventory, shelf or orders) hands over the copies and then
 * calls blacksmith.Progress(). The cancel hint captures the calculations dictionary so the
 * breakdown can be shown later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Screens;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Apothecary;

namespace TopDownEditor.NewUI.Blacksmith
{
    class Finish : MonoProtoFramework.NewUI.UIElementBase
    {
        const string SPRITEGROUP = "UI_Blacksmith";
        Blacksmith blacksmith;
        UIPickupableObject finalObject;
        /// <summary>
        /// Number of copies the run produces: 1, or 2 with the specialisation bonus, then doubled
        /// by the machine tool, so 1, 2 or 4. Every destination handler reads it.
        /// </summary>
        int yield;
        
        public Finish(UIElementBase parent, Blacksmith blacksmith) : base(parent)
        {
            // Metal name used to pick the holder and title sprites ("item_holder_" or
            // "item_title_" plus this name); any ore not listed in the switch keeps "tin".
            string metalstr = "tin";
            switch ((ItemLookup)blacksmith.Ore.UniqueID)
            {
                case ItemLookup.Zinc_Ore:
                    metalstr = "zinc";
                    break;
                case ItemLookup.Iron_Ore:
                    metalstr = "iron";
                    break;

                case ItemLookup.Hyalite_Ore:
                    metalstr = "hyalite";
                    break;

                case ItemLookup.Shadderwryth_Ore:
                    metalstr = "shadderwryth";
                    break;

                case ItemLookup.Abysstone_Ore:
                    metalstr = "abysstone";
                    break;

                case ItemLookup.Luminium_Ore:
                    metalstr = "luminium";
                    break;

                case ItemLookup.Copper_Ore:
                    metalstr = "copper";
                    break;
            }

            //fix for bottom controls being covered by brass stand two
            Root.CentralBottomControlHintOffset = -190;

            this.blacksmith = blacksmith;
            yield = 1;
            
            // AddAdditionalSpecialisationResult also overwrites the remembered mould type, so it
            // must run once per finished item; a second call in the same run would compare the
            // current mould with itself.
            if(AddAdditionalSpecialisationResult())
                yield = 2;

            if (GameStatePlayGame.HasFairweatherItem(FairweatherItemID.MachineTool))
                yield *= 2;

            // Durability bands: below 50 gives 1, 50–69 gives 2, 70–79 gives 3, 80–89 gives 4 and
            // 90–100 gives 5; for example, 75 rates 3.
            float dRating = 0;
            if(blacksmith.Durability < 50)
                dRating = 1;
            else if (blacksmith.Durability < 70)
                dRating = 2;
            else if (blacksmith.Durability < 80)
                dRating = 3;
            else if (blacksmith.Durability < 90)
                dRating = 4;
            else if (blacksmith.Durability <= 100)
                dRating = 5;
            
            // Sharpness uses the same bands as durability but only counts toward the rating when
            // the blacksmith can sharpen.
            float sRating = 0;
            if (blacksmith.Sharpness < 50)
                sRating = 1;
            else if (blacksmith.Sharpness < 70)
                sRating = 2;
            else if (blacksmith.Sharpness < 80)
                sRating = 3;
            else if (blacksmith.Sharpness < 90)
                sRating = 4;
            else if (blacksmith.Sharpness <= 100)
                sRating = 5;

            // Labels each factor for the breakdown window; the keys are localized strings, and
            // Dictionary.Add throws if two labels come out identical.
            var calculations = new Dictionary<string, float>();
            calculations.Add(TextManager.Get("UI_Results_Ore"), blacksmith.Ore.StarRating);
            calculations.Add(TextManager.Get("UI_Blacksmith_Durability"), dRating);

            // Mould and ore are looked up as a recipe; the returned object becomes the forged
            // item, and its rating is overwritten below.
            PickupableObject finalRecipe = RecipeManager.CheckForMix(new System.Collections.Generic.List<PickupableObject>() { blacksmith.Mould, blacksmith.Ore });
            if (blacksmith.CanSharpen)
            {
                calculations.Add(TextManager.Get("UI_Blacksmith_Sharpness"), sRating);
                // Float average rounded with Math.Round, which rounds halves to even; ore 4,
                // durability 3 and sharpness 5 give 12/3 = 4.
                finalRecipe.StarRating = (int)Math.Round((blacksmith.Ore.StarRating + dRating + sRating) / 3);
            }
            else
                finalRecipe.StarRating = (int)Math.Round((blacksmith.Ore.StarRating + dRating) / 2);

            // Next(100) returns 0–99, so 10 of its results pass; the bonus line is labelled with
            // that lookup entry's display name.
            if (GameStatePlayGame.saveData.PlayerData.EquippedPendant == 852 && BaseGame.randgenerator.Next(100) < 10)
            {//10% chance for +1 star rating on any crafted weapon/tool/armor if PENDANT_PERCEPTION equipped
                int sA = 1;
                finalRecipe.StarRating += sA;
                calculations.Add(TextManager.GetSub("UI_Results_VarBonus", LootManager.FullItemLookup[852].DisplayName), sA);
            }

            // Applied only while the rating is under 5, so this step alone never lifts it past 5;
            // it stacks with the pendant roll above.
            if(finalRecipe.StarRating < 5 && GameStatePlayGame.player.Inventory.ContainsItemOfID(ItemLookup.Hammer_of_the_Ancients))
            {
                finalRecipe.StarRating++;
                calculations.Add(TextManager.GetSub("UI_Results_VarBonus", LootManager.FullItemLookup[1180].DisplayName), 1);
            }
            
            // The hanger slides in from the right, and the stars drop when its animation finishes
            // (see the handler below).
            UIElementBase hangerSprite = new UISprite(this, SPRITEGROUP, "item_holder_hanger", new Point(0, 103)).Align(Aligns.MiddleCenter);
            hangerSprite.AnimateIn(AnimationTypes.RIGHT);

            UIElementBase holderSprite = new UISprite(this, SPRITEGROUP, "item_holder", new Point(0,64)).Align(Aligns.MiddleCenter);
            new UISprite(holderSprite, SPRITEGROUP, "item_holder_" + metalstr, new Point(0)); //no align needed as it has same pos

            // The object's own stars are turned off because the separate RatingStars arc shows
            // them, and its quantity display shows the yield set just below.
            finalObject = new UIPickupableObject(holderSprite, finalRecipe, false, false){DrawStars = false, DrawQuantity = UIPickupableObject.NumberModes.Quantity }.Align(Aligns.MiddleCenter) as UIPickupableObject;
            finalObject.Offset.Y = 4; //temp fix for centering it
            finalObject.PickupableObject.Count = yield; //to show the quantity
            RatingStars stars = new RatingStars(holderSprite, new Point(0, -6), false, RatingStars.Layouts.Arc).AnimateIn(AnimationTypes.RIGHT, 1, 1) as RatingStars;
            stars.Align(Aligns.TopCenter);

            // Reads the rating when the animation ends, after every bonus in this constructor has
            // been applied.
            hangerSprite.actionOnAnimationFinish += () => { stars.DropStars(finalObject.PickupableObject.StarRating); };

            // The hints are attached to Root. Select always sends the item to the inventory; the
            // shelf and orders options only appear when the shop is player-owned.
            UI_ControlHint toInventoryHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Blacksmith_ToInventory", UIManager.Actions.select);
            toInventoryHint.Activated += ToInventory;

            if (blacksmith.Shop.IsPlayerOwned())
            {
                UI_ControlHint toShelfHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Blacksmith_ToShelf", UIManager.Actions.rotateLeft);
                toShelfHint.Activated += ToShelf;

                UI_ControlHint toOrdersHint = new UI_ControlHint(Root, UIRoot.Corners.BottomRight, "UI_Blacksmith_ToOrders", UIManager.Actions.rotateRight);
                toOrdersHint.Activated += ToOrders;
            }

            // Cancel shows the breakdown collected in calculations, including any pendant or
            // hammer bonus lines.
            UI_ControlHint howToCalc = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Results_Calculation", UIManager.Actions.cancel);
            howToCalc.Activated += () => 
            {
                ApothecaryRatingWindow.DisplayCalculation(calculations, true);
            };


            // The achievement and crafted event fire as soon as the screen is built, before any
            // destination is chosen.
            AchievementEventManager.OnItemForged(finalRecipe.StarRating);

            GameStatePlayGame.player.eventsController.Add(EventType.CRAFTED_AT_BS);

            ThreeSlice itemTitle = new ThreeSlice(this, SPRITEGROUP, "item_title_" + metalstr, new Point(0,-64), int.MaxValue, finalObject.PickupableObject.DisplayName, 13, false, true, TextStyleEnum.Header4).Align(Aligns.MiddleCenter) as ThreeSlice;
            // Sizes the title plate to its text: the label's rendered width plus 72.
            itemTitle.Offset.Width = itemTitle.Label.RenderedWidth + 72;
            itemTitle.AnimateIn(AnimationTypes.UP, 1);
            
        }

        private void ToInventory()
        {
            // Stores every copy in one call, passing yield as the count.
            GameStatePlayGame.player.StoreObject(finalObject.PickupableObject, true, true, yield);
            blacksmith.Progress();
        }

        private void ToShelf()
        {
            // Adds one shelf stock entry per copy at the item's rating; a yield of 4 puts four on
            // the shelf.
            for (int i = 0; i < yield; i++)
            {
                blacksmith.Shop.AddStock(Shop.StockType.Shelf, finalObject.PickupableObject.UniqueID, finalObject.PickupableObject.StarRating);
            }
            blacksmith.Progress();
        }

        private void ToOrders()
        {
            // The order takes one copy, and any extra copies go to the shelf with a banner telling
            // the player; with a yield of 4, three go to the shelf and one to orders.
            if (yield > 1)
            {
                for (int i = 1; i < yield; i++)
                {
                    blacksmith.Shop.AddStock(Shop.StockType.Shelf, finalObject.PickupableObject.UniqueID, finalObject.PickupableObject.StarRating);
                }
                PopupBanner.OpenGeneric(TextManager.Get("UI_Blacksmith_ExtraYield"), TextManager.Get("UI_Blacksmith_ExtraYieldShelf"), 3, PopupBanner.GenericTypes.Neutral);
            }
            blacksmith.Shop.AddStock(Shop.StockType.Order, finalObject.PickupableObject.UniqueID, finalObject.PickupableObject.StarRating);
            blacksmith.Progress();
        }

        /// <summary>
        /// Returns true when the same mould was used twice in a row with an ore that matches an
        /// owned perk. Weapons store perks need a weapon mould and tool shop perks a tool mould;
        /// the first perk of each pair covers non-Fae ore and the second covers Fae ore. Whatever
        /// the outcome, it stores the current mould as the last crafted one.
        /// </summary>
        private bool AddAdditionalSpecialisationResult()
        {
            bool addedResult = false;

            ItemLookup previousMouldType = (ItemLookup)blacksmith.LastCraftedMouldType;
            ItemLookup mouldType = (ItemLookup)blacksmith.Mould.UniqueID;
            ItemLookup oreType = (ItemLookup)blacksmith.Ore.UniqueID;

            if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) &&
                GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_MuscleMemory01) &&
                previousMouldType == mouldType && IsWeaponMould(previousMouldType) && IsQuillOre(oreType))
            {
                addedResult = true;
            }
            else if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.WeaponsStore) &&
                GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Weapons_MuscleMemory02) &&
                previousMouldType == mouldType && IsWeaponMould(previousMouldType) && IsFaeOre(oreType))
            {
                addedResult = true;
            }
            else if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) &&
                GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Tool_Perk1) &&
                previousMouldType == mouldType && IsToolMould(previousMouldType) && IsQuillOre(oreType))
            {
                addedResult = true;
            }
            else if (GameStatePlayGame.saveData.HasShopSpecialisationActive(ShopSpecialisation.ToolShop) &&
                GameStatePlayGame.saveData.PlayerData.shopData.HasPerk(ShopPerk.BS_Tool_Perk2) &&
                previousMouldType == mouldType && IsToolMould(previousMouldType) && IsFaeOre(oreType))
            {
                addedResult = true;
            }

            // Runs after the checks so they compare against the previous craft; done earlier,
            // previousMouldType would always equal mouldType.
            blacksmith.LastCraftedMouldType = blacksmith.Mould.UniqueID;


            return addedResult;
        }

        /// <summary>
        /// Any ore that is not Luminium or Shadderwryth counts here, including IDs not otherwise
        /// handled.
        /// </summary>
        private bool IsQuillOre(ItemLookup oreID)
        {
            return !IsFaeOre(oreID);
        }

        internal static bool IsFaeOre(ItemLookup oreID)
        {
            return (oreID == ItemLookup.Luminium_Ore || oreID == ItemLookup.Shadderwryth_Ore);
        }

        /// <summary>
        /// Charm_Mould appears here and in IsJewelryMould, so it counts as both.
        /// </summary>
        internal static bool IsWeaponMould(ItemLookup MouldID)
        {
            return (
                MouldID == ItemLookup.Sword_Mould ||
                MouldID == ItemLookup.Ward_Mould ||
                MouldID == ItemLookup.Charm_Mould ||
                MouldID == ItemLookup.Vorpal_Sword_Mould ||
                MouldID == ItemLookup.Hammer_Mould);
        }

        internal static bool IsToolMould(ItemLookup MouldID)
        {
            return (
                MouldID == ItemLookup.Bucket_Mould ||
                MouldID == ItemLookup.Sickle_Mould ||
                MouldID == ItemLookup.Shovel_Mould ||
                MouldID == ItemLookup.Utensils_Mould);
        }

        internal static bool IsJewelryMould(ItemLookup MouldID)
        {
            return (
                MouldID == ItemLookup.Jewellery_Mould ||
                MouldID == ItemLookup.Charm_Mould ||
                MouldID == ItemLookup.Decorative_Mould);
        }
    }
}
