/*
 * An item the player can find, hold, buy and sell. Item definitions come from '|'-separated lines
 * read by the string constructor, and ToString writes them back in the same field order; the
 * ItemLookup constructor copies a template out of LootManager.FullItemList by that enum's number.
 * In the world the object draws its sprite, bounces, and tells the player each frame while they
 * overlap it. Prices scale Cost by the star rating, then a shop markup, and tool-levelling methods
 * map the item's lookup name to a ToolLevellingType whose level record lives in the player's save
 * data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class PickupableObject : ScriptableGameObject
    {
        /// <summary>
        /// Not serialised; CreateFromExisting copies it, the copy constructor does not.
        /// </summary>
        [XmlIgnore]
        public int Count = 1;

        [XmlIgnore]
        public float ThrowResistance = 1f; 

        /// <summary>
        /// -1 means no sprite, which Draw shows as a half-transparent orange box.
        /// </summary>
        public int spriteIdx = -1;
        public PickupType pickupType = PickupType.SEED;
        /// <summary>
        /// Takes the static value at construction, so changing DAYS_TILL_OFF later affects only new
        /// objects.
        /// </summary>
        public int DaysTillOff = PickupableObject.DAYS_TILL_OFF;
        public int Cost = 1;
        /// <summary>
        /// Only fruit, vegetables and meat spoil, at zero or fewer days: meat at 0 has gone off,
        /// made food never does.
        /// </summary>
        public bool HasGoneOff { get { return (pickupType == PickupType.FRUIT_VEG || pickupType == PickupType.MEAT) && DaysTillOff <= 0;} }
        public bool CanSomeoneEat = true;

        /// <summary>
        /// Recomputed each Update from CanInteract and the player's overlap.
        /// </summary>
        bool playerInPickupRange = false;

        public static int DAYS_TILL_OFF = 6;

        [XmlIgnore]
        public SlotMappingBottle bottle;
        /// <summary>
        /// Recipes and proverbs are the only types kept out of slots.
        /// </summary>
        public bool CanGoInSlot { get { return pickupType != PickupType.RECIPE && !(pickupType == PickupType.PROVERB); } }

        public bool IsCarryable = false;
        public int GrowablePresetIdx = 0;
        public string Description;

        internal override bool ShouldSave()
        {
            return false;
        }

        internal override string GetObjectInfo()
        {
            return "Pickup-" + pickupType.ToString();
        }

        /// <summary>
        /// Lists the PickupType values 0 to 10 by name; a value with no name comes out as its
        /// number.
        /// </summary>
        internal static string[] GetTypes()
        {
            string[] types = new string[11];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ((PickupType)i).ToString();
            }
            return types;
        }

        /// <summary>
        /// Same for ItemTraitType values 0 to 8.
        /// </summary>
        internal static string[] GetItemTraitTypes()
        {
            string[] types = new string[9];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ((ItemTraitType)i).ToString();
            }
            return types;
        }

        internal override bool HasSecondThing()
        {
            return false;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to read the serialised fields
        /// back.
        /// </summary>
        public PickupableObject()
        {
            Drawable = true;
            Updateable = true;
        }

        /// <summary>
        /// A new item of that ID, as LootManager.GetNewPickupableBasedOnID gives.
        /// </summary>
        public PickupableObject(ItemLookup item) : this(LootManager.FullItemList[(int)item])
        {
        }

        /// <summary>
        /// The size is left as it is; only the line and copy constructors size the object from its
        /// sprite.
        /// </summary>
        public PickupableObject(int sprite)
        {
            spriteIdx = sprite;
            Drawable = true;
            Updateable = true;
        }

        public PickupableObject(string line)
        {
            Drawable = true;
            Updateable = true;
            // Field order: name, description, sprite, carry word, growable preset, type, trait,
            // trait probability, cost, in-game sprite, proverb sprite, rarity. "Bucket|Holds
            // water|12|Carry" sets only the first four and gives cost 2.
            string[] split = line.Split('|');
            if (split.Length >= 4)
            {
                Name = split[0];
                // These fixed costs hold only for lines without the last four fields, which
                // overwrite Cost.
                if (Name == "Lute")
                {
                    Cost = 20;
                }
                else if (Name == "Bucket")
                {
                    Cost = 2;
                }

                Description = split[1];
                spriteIdx = int.Parse(split[2]);

                // Any word but exactly "Carry" makes the item not carryable.
                IsCarryable = split[3] == "Carry";
                // The size is the sprite's source size times OBJECT_SCALE, so the sprite index
                // must exist before this point.
                Location.Width = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
                Location.Height = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);


                // Fields 4 and 5 are read only together, so a line of exactly five fields ignores
                // its fifth.
                if (split.Length > 5)
                {
                    GrowablePresetIdx = int.Parse(split[4]);
                    pickupType = (PickupType)int.Parse(split[5]);
                }

                if (split.Length > 6)
                {
                    trait = (ItemTraitType)int.Parse(split[6]);
                }

                if(split.Length > 7)
                {
                    TraitProbability = int.Parse(split[7]);
                }

                // Cost, in-game sprite, proverb sprite and rarity follow in newer lines
                if (split.Length > 11)
                {
                    Cost = int.Parse(split[8]);
                    inGameSpriteIdx = int.Parse(split[9]);
                    proverbSprite = int.Parse(split[10]);
                    Rarity = (PickupRarity)int.Parse(split[11]);
                }
            }
            else
            {
                // Fewer than four fields throws; a non-numeric number field makes int.Parse throw
                // as well.
                throw new Exception("Item does not the necessary info to init " + line);
            }
        }

        /// <summary>
        /// Always writes all twelve fields, so a reparse reads every optional group; Count,
        /// StarRating and DaysTillOff are not written.
        /// </summary>
        public override string ToString()
        {
            // Mirrors the line constructor's field order.
            return Name + "|" + Description + "|" + spriteIdx + "|" + (IsCarryable ? "Carry" : "NoCarry") + "|" + GrowablePresetIdx + "|" + (int)pickupType + "|" + (int)trait + "|" + TraitProbability
                + "|" + Cost + "|" + inGameSpriteIdx + "|" + proverbSprite + "|" + (int)Rarity;
        }

        /// <summary>
        /// Copies the fields EquivalentTo compares plus Cost, ThrowResistance, the in-game and
        /// proverb sprites and the rarity, but not Count, DaysTillOff, trait or TraitProbability.
        /// </summary>
        public PickupableObject(PickupableObject existing)
        {
            Copy(existing);
            Cost = existing.Cost;
            Description = existing.Description;
            spriteIdx = existing.spriteIdx;
            IsCarryable = existing.IsCarryable;
            GrowablePresetIdx = existing.GrowablePresetIdx;
            pickupType = existing.pickupType;
            ThrowResistance = existing.ThrowResistance;
            inGameSpriteIdx = existing.inGameSpriteIdx;
            proverbSprite = existing.proverbSprite;
            Rarity = existing.Rarity;
            // The size is recomputed from the sprite rather than copied.
            Location.Width = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
            Location.Height = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);
        }

        /// <summary>
        /// Compares the base fields plus description, sprite, carry flag, preset and type; cost,
        /// trait and rating do not count.
        /// </summary>
        public override bool EquivalentTo(object obj)
        {
            PickupableObject targ = obj as PickupableObject;
            if (targ != null && base.EquivalentTo(obj))
            {
                return Description == targ.Description && spriteIdx == targ.spriteIdx && IsCarryable == targ.IsCarryable 
                    && GrowablePresetIdx == targ.GrowablePresetIdx && pickupType == targ.pickupType;
            }
            return false;
        }


        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Draw(BaseGame game)
        {
            if (spriteIdx == -1)
            {
                game.DrawColoredRectangle(Location, PickupableObject.GetDebugColor());
            }
            else
            {
                if (GameStatePlayGame.player.ShouldHighlight(this))
                {
                    // The highlight is the sprite 2 px larger on each side in LightSeaGreen, drawn
                    // first so the real sprite covers all but a border.
                    Rectangle loc = new Rectangle(Location.X - 2, Location.Y - 2, Location.Width + 4, Location.Height + 4);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), loc, Color.LightSeaGreen);
                }
                // Items that have sunk are drawn at 20% opacity.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), Location, Color.White * (HasSunk ? 0.2f : 1f));
            }
        }

        public override void Update()
        {
            // PickupAvailable is called on every frame the player overlaps the item, not just the
            // first; CanInteract false stops it.
            playerInPickupRange = CanInteract && GameStatePlayGame.player.MovementComp.Intersects(Location);
            if (playerInPickupRange)
            {
                GameStatePlayGame.player.PickupAvailable(this);
            }
            // Bouncing runs whether or not the player is near.
            BounceUpdate();
        }

        public static Color GetDebugColor()
        {
            return Color.Orange * 0.5f;
        }

        internal void AssociateSlotMapping(SlotMappingBottle inBottle)
        {
            bottle = inBottle;
        }

        internal bool IsFood()
        {
            return pickupType == PickupType.FRUIT_VEG || pickupType == PickupType.MEAT || pickupType == PickupType.MADE_FOOD; 
        }


        internal ItemTraitType DetermineTrait()
        {
            // An entry in TraitConversions for this item wins over the random roll; the required
            // fill count it gives is discarded.
            if (LootManager.TraitConversions.ContainsKey(UniqueID))
            {
                int requiredFillCount;
                return LootManager.TraitConversions[UniqueID].GetUndiscoveredTrait(out requiredFillCount);
            }
            // Next(100) gives 0 to 99, so TraitProbability is a percentage: 30 gives the trait 30
            // times in 100, 0 never, 100 or more always.
            if (BaseGame.randgenerator.Next(100) < TraitProbability)
            {
                return trait;
            }
            return ItemTraitType.NONE;
        }

        #region Item details
        /// <summary>
        /// The instance's star rating, 1 to 5.
        /// </summary>
        public int StarRating = 1;
        /// <summary>
        /// -1 means use spriteIdx instead, as GetInGameSprite does; proverbSprite works the same
        /// way through GetProverbSprite.
        /// </summary>
        public int inGameSpriteIdx = -1;
        public int proverbSprite = -1;
        public PickupRarity Rarity = PickupRarity.Common;

        [XmlIgnore]
        public bool CanInteract = true;
        [XmlIgnore]
        public bool FlaggedForUse;
        [XmlIgnore]
        public bool Sparkle;
        [XmlIgnore]
        public int Heating;
        [XmlIgnore]
        public Pulse pulse;
        [XmlIgnore]
        public Shop ParentShop;
        [XmlIgnore]
        public ScriptSimBase ReservedBySim;
        [XmlIgnore]
        public string OverrideDisplayName;
        [XmlIgnore]
        public string OverrideDisplayDescription;

        /// <summary>
        /// Each star above one adds a quarter of the cost to the item's value.
        /// </summary>
        private const float VALUE_PER_STAR = 0.25f;

        [XmlIgnore]
        public PickupType typeOfPickup { get { return pickupType; } set { pickupType = value; } }
        [XmlIgnore]
        public PickupType instancePickupType { get { return pickupType; } set { pickupType = value; } }
        [XmlIgnore]
        public int ProverbSprite { get { return proverbSprite; } set { proverbSprite = value; } }

        public string DisplayNameKey()
        {
            // For UniqueID 42 the key is "Item_42_Name".
            return "Item_" + UniqueID + "_Name";
        }

        public string DisplayDescriptionKey()
        {
            return "Item_" + UniqueID + "_Desc";
        }

        [XmlIgnore]
        public virtual string DisplayName
        {
            // An override name wins, then the text table entry, then Name.
            get { return OverrideDisplayName ?? (TextManager.DoesTextExist(DisplayNameKey()) ? TextManager.Get(DisplayNameKey()) : Name); }
        }

        [XmlIgnore]
        public string DisplayDescription
        {
            // The same order as DisplayName, with "" when Description is null.
            get { return OverrideDisplayDescription ?? (TextManager.DoesTextExist(DisplayDescriptionKey()) ? TextManager.Get(DisplayDescriptionKey()) : (Description ?? "")); }
        }

        /// <summary>
        /// The combat text of the item when it has one, else its description.
        /// </summary>
        public string GetCombatItemDescription()
        {
            string key = "Item_" + UniqueID + "_CombatDesc";
            return TextManager.DoesTextExist(key) ? TextManager.Get(key) : DisplayDescription;
        }

        public ItemLookup GetItemLookup()
        {
            // UniqueID is read as an ItemLookup number, the same numbering the ItemLookup
            // constructor uses to index FullItemList.
            return (ItemLookup)UniqueID;
        }

        public bool IsItemID(ItemLookup item)
        {
            return UniqueID == (int)item;
        }

        public static PickupRarity GetRarity(ItemLookup item)
        {
            // Any number outside FullItemList, such as -1, gives Unknown instead of throwing.
            return (int)item >= 0 && (int)item < LootManager.FullItemList.Count ? LootManager.FullItemList[(int)item].Rarity : PickupRarity.Unknown;
        }

        internal static string[] GetTypesIncludingMax()
        {
            // One more than MAX, so MAX itself is listed.
            string[] types = new string[(int)PickupType.MAX + 1];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ((PickupType)i).ToString();
            }
            return types;
        }

        [XmlIgnore]
        public bool IsMadeFood
        {
            // Goes by the type's name, so any type whose name starts with "MADE_" counts, not only
            // MADE_FOOD.
            get { return typeOfPickup.ToString().StartsWith("MADE_"); }
        }

        /// <summary>
        /// Tools, weapons, books and other one-off items have no star rating.
        /// </summary>
        public bool HasStarRating()
        {
            switch (typeOfPickup)
            {
                case PickupType.TOOLS:
                case PickupType.WEAPON:
                case PickupType.WEAPON_MELEE:
                case PickupType.WEAPON_RANGED:
                case PickupType.CLOTHING:
                case PickupType.RECIPE:
                case PickupType.PROVERB:
                case PickupType.KEY_ITEM:
                case PickupType.CONTAINER:
                case PickupType.MOULD:
                case PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY:
                case PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY:
                case PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY:
                case PickupType.INSECT_FOR_NEWUI_INVENTORY:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Items the player only ever holds one of show no quantity.
        /// </summary>
        public bool HideQuantity()
        {
            switch (typeOfPickup)
            {
                case PickupType.TOOLS:
                case PickupType.WEAPON:
                case PickupType.WEAPON_MELEE:
                case PickupType.WEAPON_RANGED:
                case PickupType.RECIPE:
                case PickupType.PROVERB:
                case PickupType.KEY_ITEM:
                case PickupType.BOOK_LORE_FOR_NEWUI_INVENTORY:
                case PickupType.BOOK_NONSENSE_FOR_NEWUI_INVENTORY:
                case PickupType.BOOK_USEFUL_FOR_NEWUI_INVENTORY:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the player holds the proverb that tells this item's use.
        /// </summary>
        public bool HasUseProverb()
        {
            // All three must hold: a proverb entry for this item, a use proverb that is not -1,
            // and that proverb in the inventory.
            return LootManager.ItemProverbs.TryGetValue(UniqueID, out ProverbSet proverbs) && proverbs.UseProverb != -1
                && GameStatePlayGame.player.Inventory.ContainsItemOfID(proverbs.UseProverb);
        }

        public int GetProverbSprite()
        {
            return proverbSprite != -1 ? proverbSprite : spriteIdx;
        }

        public override int GetSprite()
        {
            return spriteIdx;
        }

        public override bool IsSpriteExpanded()
        {
            return true;
        }

        public int GetInGameSprite()
        {
            return inGameSpriteIdx != -1 ? inGameSpriteIdx : spriteIdx;
        }

        public Microsoft.Xna.Framework.Graphics.Texture2D GetIconTexture()
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIdx);
            // Uses the overall image when the sprite has one, else its own source image.
            return BaseGame.GetBackgroundTexture(sprite.OverallImageIndex == -1 ? sprite.SourceImageIndex : sprite.OverallImageIndex);
        }

        /// <summary>
        /// The in-game sprite at its world scale, centred on the point.
        /// </summary>
        public void DrawIngameSprite(BaseGame game, Point centre, Color color)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(GetInGameSprite());
            Point size = new Point((int)(sprite.sourcerect.Width * SimplePickupableObject.OBJECT_SCALE), (int)(sprite.sourcerect.Height * SimplePickupableObject.OBJECT_SCALE));
            // The top left is the centre less half the size: a 32 x 16 sprite centred on (100,100)
            // starts at (84,92).
            game.DrawSprite(sprite, new Rectangle(centre - new Point(size.X / 2, size.Y / 2), size), color);
        }

        /// <summary>
        /// The inventory icon at the rectangle's size, centred on its location (the UI passes a
        /// slot's centre).
        /// </summary>
        public void Draw(BaseGame game, Rectangle centredOn, Color? color = null)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIdx);
            // A null colour draws untinted.
            game.DrawSprite(sprite, new Rectangle(centredOn.Location - new Point(centredOn.Width / 2, centredOn.Height / 2), centredOn.Size), color ?? Color.White);
        }

        public void Draw(BaseGame game, Rectangle centredOn)
        {
            Draw(game, centredOn, Color.White);
        }

        /// <summary>
        /// The inventory icon at its world scale, with its top left at the position.
        /// </summary>
        public void DrawInventorySprite(BaseGame game, Point position)
        {
            Sprite sprite = BaseGame.allSprites.GetExpandedSprite(spriteIdx);
            game.DrawSprite(sprite, new Rectangle(position, new Point((int)(sprite.sourcerect.Width * SimplePickupableObject.OBJECT_SCALE), (int)(sprite.sourcerect.Height * SimplePickupableObject.OBJECT_SCALE))), Color.White);
        }

        public int GetRewardPriceBasedOnRating(int rating)
        {
            // The cast drops the fraction: cost 3 at rating 2 is 3.75, which becomes 3.
            return (int)GetDecimalOrderCostBasedOnRating(rating);
        }

        /// <summary>
        /// What a shop pays to order the item in at a rating, its value at that rating.
        /// </summary>
        public int GetOrderCostBasedOnRating(int rating)
        {
            return GetRewardPriceBasedOnRating(rating);
        }

        public float GetDecimalOrderCostBasedOnRating(int rating)
        {
            // Cost 4 at rating 3 is 4 * 1.5 = 6; rating 1 gives Cost itself and rating 0 gives
            // three quarters of it.
            return Cost * (1 + (rating - 1) * VALUE_PER_STAR);
        }

        public bool IsInInventory()
        {
            return GameStatePlayGame.player.Inventory.ContainsItemOfID(UniqueID);
        }

        public bool IsLiquid()
        {
            return typeOfPickup == PickupType.LIQUID;
        }

        /// <summary>
        /// Items with a rating, other than liquids, are the ones people ask for.
        /// </summary>
        public bool IsSuitableWantedItem()
        {
            return HasStarRating() && !IsLiquid();
        }

        /// <summary>
        /// What the item sells for, at its own rating unless one is given; never under 1.
        /// </summary>
        public int GetMoneyToSell(int? rating = null)
        {
            // A Cost of 0 still sells for 1.
            return Math.Max(1, GetRewardPriceBasedOnRating(rating ?? StarRating));
        }

        /// <summary>
        /// What the item costs to buy, with the markup percentage of the shop selling it (the given
        /// one, else the item's own shop).
        /// </summary>
        public int GetCost(Shop shop = null)
        {
            Shop seller = shop ?? ParentShop;
            // A value of 10 with a 15% markup is 11.5, rounded up to 12; with no shop the markup
            // is 0.
            return Math.Max(1, (int)Math.Ceiling(GetRewardPriceBasedOnRating(StarRating) * (1 + (seller != null ? seller.SaleMarkup : 0) / 100f)));
        }

        public bool IdAndStarRatingEqual(PickupableObject other)
        {
            return other != null && IdAndStarRatingEqual(other.UniqueID, other.StarRating);
        }

        public bool IdAndStarRatingEqual(int id, int starRating)
        {
            return UniqueID == id && StarRating == starRating;
        }

        /// <summary>
        /// Same item, and for bottles the same contents.
        /// </summary>
        /// <summary>
        /// True for the item of the id, or for a bottle holding the contents the id stands for.
        /// </summary>
        public bool IdOrBottleContentsEqual(int uniqueID)
        {
            if (UniqueID == uniqueID)
            {
                return true;
            }
            // Null when the id is not a bottle content; a match then also needs this item to have
            // a bottle holding that content.
            BottleContent? content = ItemContainer.GetBottleContentFromUniqueId(uniqueID);
            return content != null && bottle != null && bottle.contents == content.Value;
        }

        public bool IdOrBottleContentsEqual(PickupableObject other)
        {
            if (other == null || UniqueID != other.UniqueID)
            {
                return false;
            }
            // Items with the same id count as equal when either has no bottle; only two bottles
            // are compared by contents.
            return bottle == null || other.bottle == null || bottle.contents == other.bottle.contents;
        }

        public static bool Match(PickupableObject a, PickupableObject b)
        {
            // Both must exist and share id, bottle contents as above, and star rating.
            return a != null && b != null && a.IdOrBottleContentsEqual(b) && a.StarRating == b.StarRating;
        }

        public bool IsOccupied()
        {
            // An item is occupied while a sim holds it in ReservedBySim.
            return ReservedBySim != null;
        }

        /// <summary>
        /// Makes this object a copy of an existing one, its rating and count included.
        /// </summary>
        public void CreateFromExisting(PickupableObject existing)
        {
            // Unlike the copy constructor, this also takes the rating, count, days till off and
            // bottle, and copies the size instead of recomputing it.
            Copy(existing);
            Cost = existing.Cost;
            Description = existing.Description;
            spriteIdx = existing.spriteIdx;
            inGameSpriteIdx = existing.inGameSpriteIdx;
            proverbSprite = existing.proverbSprite;
            Rarity = existing.Rarity;
            IsCarryable = existing.IsCarryable;
            GrowablePresetIdx = existing.GrowablePresetIdx;
            pickupType = existing.pickupType;
            ThrowResistance = existing.ThrowResistance;
            StarRating = existing.StarRating;
            Count = existing.Count;
            DaysTillOff = existing.DaysTillOff;
            bottle = existing.bottle;
            Location.Size = existing.Location.Size;
        }
        #endregion

        #region Tool levels
        /// <summary>
        /// Which tool levelling the item takes part in, from what the item is.
        /// </summary>
        public ToolLevellingType GetToolLevellingType()
        {
            // The name tests run before the switch, in this order: a name ending "_Mould" gives
            // None even if it contains "Sword", and "Sword" matches anywhere in the name.
            string lookupName = GetItemLookup().ToString();
            if (lookupName.EndsWith("_Mould"))
            {
                return ToolLevellingType.None;
            }
            if (lookupName == "Sickle" || lookupName.EndsWith("_Sickle"))
            {
                return ToolLevellingType.Sickle;
            }
            if (lookupName.Contains("Sword"))
            {
                return ToolLevellingType.Sword;
            }
            switch (GetItemLookup())
            {
                case ItemLookup.Slingshot: return ToolLevellingType.Slingshot;
                case ItemLookup.Fishing_Rod: return ToolLevellingType.FishingRod;
                case ItemLookup.Spade: return ToolLevellingType.Spade;
                case ItemLookup.Pickaxe: return ToolLevellingType.Pickaxe;
                case ItemLookup.Bow: return ToolLevellingType.Bow;
            }
            return ToolLevellingType.None;
        }

        [XmlIgnore]
        public bool CanGainXP
        {
            get { return GetToolLevellingType() != ToolLevellingType.None; }
        }

        /// <summary>
        /// The player's level record for this tool, null when the item does not level.
        /// </summary>
        public ToolLevel GetToolLevel()
        {
            return CanGainXP ? GameStatePlayGame.saveData.PlayerData.GetToolLevel(GetToolLevellingType()) : null;
        }

        public void GainToolXP(int amount)
        {
            // Does nothing for items that do not level.
            GetToolLevel()?.GainToolXP(this, amount);
        }

        public int GetItemLevel()
        {
            ToolLevel level = GetToolLevel();
            // Items that do not level report level 1, 0 percent and an empty bonus.
            return level != null ? level.Level : 1;
        }

        public string GetNameForItemLevel()
        {
            return ToolLevel.GetItemLevelName(GetItemLevel());
        }

        public float GetPercentToLevel()
        {
            ToolLevel level = GetToolLevel();
            return level != null ? level.GetPercentToLevel() : 0;
        }

        public string GetLevelBonus()
        {
            ToolLevel level = GetToolLevel();
            return level != null ? level.GetLevelBonus() : "";
        }
        #endregion
    }
}
