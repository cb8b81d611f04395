/*
 * A shop stall or pet plinth that holds either one item stack or one pet for sale, attached to an
 * interactable parent. Setup or SetParent must supply the parent first, because most members read
 * its ownership, location or type. On a player-owned stall the owner stocks it through
 * SetShopPlinth or SetPet. On other stalls HandleInteract opens the buy choice and HandleBuy
 * charges brass, hands over the goods and then updates stock. The item ID and the pet ID are
 * tracked separately, with -1 meaning empty, and the display, cost and icon queries branch on
 * which one is set.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class Component_Stall
    {
        private InteractableObject parent;
        public bool standalone = false;
        public bool liveAnimals = false;
        public bool HasItemToSell
        {
            get
            {
                // A pet only counts while it still exists in the permanent sim lookup, so a stale
                // pet ID reads as having nothing to sell.
                return shopItemID != -1 || (petID != -1 && SimManager.PermanentSimLookup.ContainsKey(petID));
            }
        }
        public int ItemToSell { get { return shopItemID; } }

        /// <summary>
        /// The name of what the stall sells, empty when it sells nothing.
        /// </summary>
        internal string GetItemName()
        {
            return LootManager.FullItemLookup.TryGetValue(ItemToSell, out PickupableObject item) ? item.Name : "";
        }
        public bool HasParent
        {
            get
            {
                return parent != null;
            }
        }

        public Point ItemOffset = Point.Zero;
        public int shopItemID = -1;
        public int quantity = 1;
        public int quality = 1;
        public int setPrice = -1;
        public int? newQuality;
        public int petID = -1;
        /// <summary>
        /// XmlIgnore keeps this counter out of saved data, and SetShopPlinth resets it whenever the
        /// stocked item changes.
        /// </summary>
        [XmlIgnore]
        public int FlaggedInterest = 0;

        public Component_Stall()
        {

        }

        /// <summary>
        /// Copies placement, stall kind and the item and pet IDs but not quantity, quality or
        /// price, which keep their field defaults of 1, 1 and -1.
        /// </summary>
        public Component_Stall(Component_Stall existing, InteractableObject inParent)
        {
            this.ItemOffset = existing.ItemOffset;
            this.standalone = existing.standalone;
            this.liveAnimals = existing.liveAnimals;
            this.shopItemID = existing.shopItemID;
            this.petID = existing.petID;
            this.parent = inParent;
        }

        public void Setup(InteractableObject inParent)
        {
            this.parent = inParent;
            // Standalone and live-animal flags come from the parent's type, so calling Setup
            // overwrites any values that were copied or deserialized.
            standalone = inParent.type == InteractType.Stall || inParent.type == InteractType.LemonadeStand;
            liveAnimals = inParent.type == InteractType.PetPlinth;
        }

        internal void HandleInteract()
        {
            // A standalone stall only responds while its parent is occupied, and any other stall
            // responds at all times.
            if (!standalone || parent.Occupied)
            {
                if (parent.IsPlayerOwned())
                {
                    if (liveAnimals)
                    {
                        GameStatePlayGame.player.PrepForAnimalSelling(this.HasItemToSell);
                    }
                    else
                    {
                        GameStatePlayGame.player.PrepForSetShopItem(this.HasItemToSell);
                    }
                }
                else
                {
                    if (HasItemToSell)
                    {
                        // A pet purchase is refused with a banner once the player already owns
                        // three or more dogs, whatever kind of animal the pet is.
                        if (petID != -1 && SimManager.GetPlayerOwnedAnimalCount(AnimalType.Dog) >= 3)
                        {
                            ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.Get("ANIMAL_LIMIT_ERROR"), "", 2);
                        }
                        else
                        {
                            GameStatePlayGame.player.EnterChoiceMode(PlayerChoice.BuyItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the asking price with what the item would sell for, using newQuality when it is
        /// set. For example, at a worth of 20, a price of 41 is rejected because it is above 40, a
        /// price of 24 is accepted because it is below 25, and a price of 30 falls through to
        /// false. At a worth of 5 or less the doubling cap is skipped, so the price only has to be
        /// under worth plus 5.
        /// </summary>
        internal bool IsPriceAcceptable()
        {
            if (ItemToSell >= 0 && quantity > 0)
            {
                int itemWorth;

                if (newQuality.HasValue)
                {
                    PickupableObject testObj = new PickupableObject((ItemLookup)ItemToSell);
                    testObj.StarRating = newQuality.Value;
                    itemWorth = testObj.GetMoneyToSell();
                }
                else
                {
                    itemWorth = LootManager.FullItemLookup[ItemToSell].GetMoneyToSell();
                }

                if (itemWorth > 5 && setPrice > itemWorth * 2)
                {
                    return false;
                }

                if (setPrice < itemWorth + 5)
                {
                    return true;
                }
            }

            return false;
        }

        internal void HandleBuy()
        {
            if (shopItemID != -1)
            {
                PickupableObject newObject = LootManager.GetNewPickupableBasedOnID(shopItemID);
                // Item purchases use the item's base cost with no shop, not GetItemCost, and the
                // price is charged once per purchase.
                if (GameStatePlayGame.player.BrassCount >= newObject.GetCost(null))
                {
                    GameStatePlayGame.player.ChangeBrass(-newObject.GetCost(null));

                    // Seeds come as four items for the one price, three stored and one taken into
                    // hand, which matches the " x4" added by the name and tag methods.
                    if (newObject.typeOfPickup == PickupType.SEED)
                    {
                        GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(shopItemID));
                        GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(shopItemID));
                        GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(shopItemID));
                        GameStatePlayGame.player.TakePickup(LootManager.GetNewPickupableBasedOnID(shopItemID));
                    }
                    else
                    {
                        GameStatePlayGame.player.TakePickup(newObject);
                    }
                    // Stock goes down only after a successful sale, and RemoveOneItem then lowers
                    // the quantity or clears the item.
                    RemoveOneItem();
                }
                else
                {
                    ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.Get("NOT_ENOUGH_BRASS_ERROR"), "", 2);
                }
            }
            else
            {
                if (petID != -1)
                {
                    if (GameStatePlayGame.player.BrassCount >= GetItemCost())
                    {
                        GameStatePlayGame.player.ChangeBrass(-GetItemCost());
                        // A pet sale clears the for-sale state, moves the animal into the current
                        // map at the stall's location, sets its farm start location and toggles
                        // its follow override.
                        ScriptSim_Animal Animal = SimManager.PermanentSimLookup[petID] as ScriptSim_Animal;
                        var dog = Animal;
                        dog.UnsetForSale();

                        SimManager.SetSimToLevel(Animal, GameStatePlayGame.GetCurrentMapID());

                        Animal.SetCurrentLocationAndDestination(this.parent.Location.Location);

                        Animal.SetupPlayerFarmStartLocation();
                        Animal.Personality.ToggleFollowOverride();
                        
                        //Don't want it to spawn aged if it's not a puppy, so check birthday and adjust to make it a young adult if necessary
                        if (Animal.saveData.DOB.GetCurrentAgeAsOfToday() > 6)
                        {
                            // Keeps the day and season and moves the birth year so the animal is
                            // six. For example, a pet born in year 1 bought in year 10 is reborn
                            // in year 4.
                            Animal.saveData.DOB = new Birthdate(Animal.saveData.DOB.day, Animal.saveData.DOB.season, GameStatePlayGame.CURRENT_YEAR - 6);
                        }

                        GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(Animal);

                        // Opens renaming on the last entry of the player's animal list, which is
                        // read right after SetOwnedAnimal.
                        GameStatePlayGame.player.PrepForNameChange(GameStatePlayGame.saveData.PlayerData.Animals[GameStatePlayGame.saveData.PlayerData.Animals.Count - 1], Animal, false);

                        petID = -1;
                    }
                    else
                    {
                        ScreenBannerManager.SetupTextToDisplay(BannerType.ConciseError, TextManager.Get("NOT_ENOUGH_BRASS_ERROR"), "", 2);
                    }
                }                
            }

            // Runs after either outcome, including the failed banners and the case where nothing
            // was stocked.
            GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController, false);
        }

        internal void RemoveOneItem()
        {
            if (HasItemToSell)
            {
                if (ItemToSell != -1)
                {
                    // Once the last unit sells, the item ID is cleared but quantity stays at 1.
                    if (quantity > 1)
                    {
                        quantity--;
                    }
                    else
                    {
                        shopItemID = -1;
                    }
                }
                else
                {
                    if (petID != -1)
                    {
                        petID = -1;
                    }
                }
            }
        }
        internal void SetShopPlinth(int sellingItem, int inQuant, int inPrice, int inQuality, bool doNotGiveBackToPlayer = false)
        {
            // Unsold item units go back to the player one object per unit, with the stall's
            // quality as their star rating. A stocked pet is not returned here, and passing
            // doNotGiveBackToPlayer skips the return entirely.
            if (HasItemToSell && !doNotGiveBackToPlayer)
            {
                if (shopItemID != -1)
                {
                    for (int i = 0; i < quantity; i++)
                    {
                        PickupableObject pickup = LootManager.GetNewPickupableBasedOnID(shopItemID);
                        pickup.StarRating = this.quality;

                        GameStatePlayGame.player.StoreObject(pickup);
                    }
                }
            }

            if (shopItemID != sellingItem)
            {
                FlaggedInterest = 0;
            }

            shopItemID = sellingItem;
            quantity = inQuant;
            setPrice = inPrice;
            quality = inQuality;
        }

        internal string GetInfo()
        {
            // Debug text in the form interest/quantity [itemID].
            return FlaggedInterest.ToString() + "/" + quantity + " [" + shopItemID + "]";
        }

        internal string GetInteractMessage()
        {
            if (!parent.IsPlayerOwned())
            {
                return "UI_Buy";
            }

            if (!HasItemToSell)
            {
                return "UI_Set";
            }

            return "UI_Replace";
        }

        internal void Draw(BaseGame game)
        {
            if (shopItemID != -1)
            {
                Sprite drawSprite = BaseGame.allSprites.GetExpandedSprite(LootManager.GetMasterItemEntryFromUID(shopItemID).GetInGameSprite());

                // The sprite is drawn at twice its size with its centre on the parent location
                // plus ItemOffset. For example, a 16x16 sprite at (100,100) gets the rectangle
                // (84,84,32,32).
                Rectangle DestRect = new Rectangle(parent.Location.X + ItemOffset.X - drawSprite.sourcerect.Width, parent.Location.Y + ItemOffset.Y - drawSprite.sourcerect.Height, drawSprite.sourcerect.Width * 2, drawSprite.sourcerect.Height * 2);
                game.DrawSprite(drawSprite, DestRect);

                if (GameStatePlayGame.player.ObjToInteract == parent)
                {
                    //check to see if there is a hilight sprite
                    if (LootManager.GetMasterItemEntryFromUID(this.shopItemID).inGameSpriteIdx != -1)
                    {
                        // The highlight rectangle extends 2 pixels past each edge of the item
                        // sprite and is drawn only while the player is targeting this stall.
                        Rectangle hilightRect = new Rectangle(DestRect.Location.X - 2, DestRect.Location.Y - 2, DestRect.Width + 4, DestRect.Height + 4);
                        game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(LootManager.GetMasterItemEntryFromUID(this.shopItemID).inGameSpriteIdx + 8948), hilightRect);
                    }
                }
            }
            else
            {
                if (this.petID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.petID))
                {
                    ScriptSimBase baseSim = SimManager.PermanentSimLookup[this.petID];
                    // A pet on display is forced into a temporary sleep animation every frame, and
                    // HandleShopTakeover clears that state later.
                    baseSim.AnimComp.TrySettingTempState(AnimationState.SLEEP, true);
                    baseSim.AnimComp.Update(baseSim);

                    baseSim.DrawShadow(game, this.parent.Location.Location);
                    baseSim.AnimComp.Draw(game, new Rectangle(this.parent.Location.Location, baseSim.AnimComp.GetFirstCharacterInfo().GetSize() * new Point(2)), baseSim.GetColorBasedOnState());
                }
            }

            if (GameStatePlayGame.DrawDebug)
            {
                game.DrawStyledString(this.FlaggedInterest.ToString(), new Vector2(parent.Location.Center.X, parent.Location.Y - 40), TextStyleEnum.POP_UP_INFO, GUI.TextAlignment.MIDDLE);
            }
        }

        internal bool CanInteract()
        {
            // Anyone can interact when there is stock; with no stock, only the owner or a
            // standalone stall allows interaction.
            return HasItemToSell || parent.IsPlayerOwned() || standalone;
        }

        /// <summary>
        /// Setting an item this way leaves quantity and price unchanged. The optional rating is
        /// only used by IsPriceAcceptable to value the item.
        /// </summary>
        internal void SetItem(int uniqueID, int? specificRating = null)
        {
            this.shopItemID = uniqueID;
            this.newQuality = specificRating;
        }

        internal void ClearItem()
        {
            this.shopItemID = -1;
        }
        /// <summary>
        /// Owners get their own asking price back. Other stalls charge 20 for the pet whose ID is
        /// 3, 100 for any other pet, the shop-adjusted item cost for a known item, and 1 when the
        /// item is unknown.
        /// </summary>
        internal int GetItemCost()
        {
            if (this.parent.IsPlayerOwned())
            {
                return setPrice;
            }
            if (liveAnimals)
            {
                if (petID != 3)
                {
                    return 100;
                }
                else
                {
                    return 20;
                }

            }
            if (LootManager.FullItemLookup.ContainsKey(shopItemID))
            {
                Shop shop = null;
                if (this.parent != null)
                {
                    // A stall without a parent is priced with a null shop, the same as the base
                    // cost HandleBuy charges.
                    shop = GameStatePlayGame.saveData.GetShopForHomeID(this.parent.HomeID);
                }
                int cost = LootManager.FullItemLookup[shopItemID].GetCost(shop);
                return cost;
            }
            return 1;
        }

        internal string GetItemDisplayName()
        {
            if (liveAnimals)
            {
                if (SimManager.PermanentSimLookup.ContainsKey(this.petID))
                {
                    return SimManager.PermanentSimLookup[this.petID].DisplayName;
                }

                return "";
            }
            
            // Owners see their stack count, such as "Name x3", while buyers of seeds see " x4" for
            // the four seeds one purchase gives.
            if (this.parent.IsPlayerOwned())
            {
                if (quantity > 1)
                {
                    return string.Format("{0} x{1}", LootManager.FullItemLookup[shopItemID].DisplayName, quantity);
                }
                return LootManager.FullItemLookup[shopItemID].DisplayName;
            }
            else
            {
                if (LootManager.FullItemLookup[shopItemID].typeOfPickup == PickupType.SEED)
                {
                    return LootManager.FullItemLookup[shopItemID].DisplayName + " x4";
                }
            }
            
            return LootManager.FullItemLookup[shopItemID].DisplayName;
        }

        /// <summary>
        /// Follows the same branches as GetItemDisplayName but returns the cached item tag instead
        /// of the display name.
        /// </summary>
        internal string GetItemTag()
        {
            if (liveAnimals)
            {
                if (SimManager.PermanentSimLookup.ContainsKey(this.petID))
                {
                    return SimManager.PermanentSimLookup[this.petID].DisplayName;
                }

                return "";
            }

            if (this.parent.IsPlayerOwned())
            {
                if (quantity > 1)
                {
                    return string.Format("{0} x{1}", StringCache.GetItemTag(LootManager.FullItemLookup[shopItemID].UniqueID), quantity);
                }
                return StringCache.GetItemTag(LootManager.FullItemLookup[shopItemID].UniqueID);

            }
            else
            {
                if (LootManager.FullItemLookup[shopItemID].typeOfPickup == PickupType.SEED)
                {
                    return StringCache.GetItemTag(LootManager.FullItemLookup[shopItemID].UniqueID) + " x4";
                }
            }
            return StringCache.GetItemTag(LootManager.FullItemLookup[shopItemID].UniqueID);
        }

        internal void SetPet(int inPetID, int petPrice = -1)
        {
            //Need to let previous pet know it's not for sale anymore
            if (this.petID != -1 && this.petID != inPetID)
            {
                if (SimManager.PermanentSimLookup.ContainsKey(petID))
                {
                    ScriptSim_Animal previousPet = SimManager.PermanentSimLookup[this.petID] as ScriptSim_Animal;

                    if (previousPet != null)
                    {
                        previousPet.UnsetForSale();
                    }
                }
            }

            this.petID = inPetID;

            // A non-empty pet switches the stall to live-animal mode and takes the given price.
            // Clearing the pet with -1 leaves the mode and price as they were.
            if (this.petID != -1)
            {
                this.liveAnimals = true;
                this.setPrice = petPrice;
            } 

            if (this.petID != -1 && SimManager.PermanentSimLookup.ContainsKey(this.petID))
            {
                ScriptSim_Animal animal = SimManager.PermanentSimLookup[this.petID] as ScriptSim_Animal;

                if (animal != null)
                {
                    animal.SetForSale();
                }
            }
        }

        internal bool HasPet(int inPetID)
        {
            return this.petID == inPetID;
        }

        internal int GetItemIcon()
        {
            // For animals the icon is the start frame of the down idle state, or -1 when the sim
            // or its character info is missing.
            if (liveAnimals)
            {
                if (SimManager.PermanentSimLookup.ContainsKey(this.petID) &&
                    SimManager.PermanentSimLookup[this.petID].AnimComp != null &&
                    SimManager.PermanentSimLookup[this.petID].AnimComp.GetFirstCharacterInfo() != null)
                {
                    return SimManager.PermanentSimLookup[this.petID].AnimComp.GetFirstCharacterInfo().TryGettingState(AnimationState.DOWN_IDLE).StartFrame;
                }

                return -1;
            }
            return LootManager.FullItemLookup[this.shopItemID].spriteIdx;
        }

        internal string GetItemDescription()
        {
            if (this.liveAnimals)
            {
                return "";
            }

            // Proverbs and recipes show no description, so that their contents are not revealed
            // before purchase.
            if (LootManager.FullItemLookup[this.shopItemID].typeOfPickup != PickupType.PROVERB &&
                    LootManager.FullItemLookup[this.shopItemID].typeOfPickup != PickupType.RECIPE)
            {
                return LootManager.FullItemLookup[this.shopItemID].DisplayDescription;
            }

            return "";
        }

        internal void SetParent(InteractableObject theParent)
        {
            this.parent = theParent;
        }

        internal void HandleShopTakeover()
        {
            // Locks in the current cost as the asking price, then for a pet clears the temporary
            // sleep animation set in Draw, marks it for sale and records it as owned by the
            // player.
            if (this.HasItemToSell)
            {
                this.setPrice = this.GetItemCost();
            }

            if (this.liveAnimals)
            {
                if (SimManager.PermanentSimLookup.ContainsKey(petID))
                {
                    ScriptSim_Animal animal = SimManager.PermanentSimLookup[petID] as ScriptSim_Animal;
                    animal.AnimComp.ClearTempAnimState();

                    animal.SetForSale();

                    GameStatePlayGame.saveData.PlayerData.SetOwnedAnimal(animal);
                }
            }
        }

        internal bool IsPetHealthy()
        {
            // Reports healthy when no pet is present, including a petID of -1, so only a pet known
            // to be ill fails.
            return !SimManager.PermanentSimLookup.ContainsKey(petID) || SimManager.PermanentSimLookup[petID].saveData.Ill == false;
        }
    }
}
