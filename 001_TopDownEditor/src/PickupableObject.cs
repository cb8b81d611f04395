using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    /// <summary>
    /// A collectable item. Its fields can be built from and written to a '|'-separated line.
    /// </summary>
    public class PickupableObject : ScriptableGameObject
    {
        /// <summary>
        /// Left out of XML serialisation, as is ThrowResistance.
        /// </summary>
        [XmlIgnore]
        public int Count = 1;

        [XmlIgnore]
        public float ThrowResistance = 1f; 

        public int spriteIdx = -1;
        public PickupType pickupType = PickupType.SEED;
        public int DaysTillOff = PickupableObject.DAYS_TILL_OFF;
        public int Cost = 1;
        /// <summary>
        /// Only fruit and vegetables and meat go off, once DaysTillOff reaches zero or below.
        /// </summary>
        public bool HasGoneOff { get { return (pickupType == PickupType.FRUIT_VEG || pickupType == PickupType.MEAT) && DaysTillOff <= 0;} }
        public bool CanSomeoneEat = true;

        bool playerInPickupRange = false;

        public static int DAYS_TILL_OFF = 6;

        [XmlIgnore]
        public SlotMappingBottle bottle;
        /// <summary>
        /// Recipes and proverbs cannot go in a slot.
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

        internal static string[] GetTypes()
        {
            // The 11 here must match the number of PickupType values; higher casts would give bare
            // numbers.
            string[] types = new string[11];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = ((PickupType)i).ToString();
            }
            return types;
        }

        internal static string[] GetItemTraitTypes()
        {
            // The 9 here must match the number of ItemTraitType values.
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

        public PickupableObject()
        {
            Drawable = true;
            Updateable = true;
        }

        public PickupableObject(int sprite)
        {
            spriteIdx = sprite;
            Drawable = true;
            Updateable = true;
        }

        /// <summary>
        /// Format "Name|Description|sprite|Carry or NoCarry|growable preset|type|trait|trait
        /// probability". The first four fields are required. Bad numbers throw FormatException.
        /// </summary>
        public PickupableObject(string line)
        {
            Drawable = true;
            Updateable = true;
            string[] split = line.Split('|');
            if (split.Length >= 4)
            {
                Name = split[0];
                // These costs come from the item name, not from the line; all other items keep a
                // cost of 1.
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

                IsCarryable = split[3] == "Carry";
                // Size is the sprite's source size times OBJECT_SCALE, rounded toward zero.
                Location.Width = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
                Location.Height = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);


                // The preset and type are only read when a sixth field is present, so a line with
                // exactly five fields ignores the preset.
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
            }
            else
            {
                throw new Exception("Item does not the necessary info to init " + line);
            }
        }

        public override string ToString()
        {
            // Mirrors the line constructor's field order. Cost is not written, so it comes back
            // from the name rule.
            return Name + "|" + Description + "|" + spriteIdx + "|" + (IsCarryable ? "Carry" : "NoCarry") + "|" + GrowablePresetIdx + "|" + (int)pickupType + "|" + (int)trait + "|" + TraitProbability;
        }

        /// <summary>
        /// Copies the fields EquivalentTo compares plus Cost and ThrowResistance, but not Count,
        /// DaysTillOff, trait or TraitProbability.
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
            Location.Width = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Width * SimplePickupableObject.OBJECT_SCALE);
            Location.Height = (int)(BaseGame.allSprites.GetExpandedSprite(spriteIdx).sourcerect.Height * SimplePickupableObject.OBJECT_SCALE);
        }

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
                // The highlight is drawn first, 2 pixels larger on each side, so the sprite on top
                // leaves a tinted border.
                if (GameStatePlayGame.player.ShouldHighlight(this))
                {
                    Rectangle loc = new Rectangle(Location.X - 2, Location.Y - 2, Location.Width + 4, Location.Height + 4);
                    game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), loc, Color.LightSeaGreen);
                }
                // A sunk item is drawn at 20% opacity.
                game.DrawSprite(BaseGame.allSprites.GetExpandedSprite(spriteIdx), Location, Color.White * (HasSunk ? 0.2f : 1f));
            }
        }

        public override void Update()
        {
            // Reports this item to the player every frame while they overlap it.
            playerInPickupRange = GameStatePlayGame.player.MovementComp.Intersects(Location);
            if (playerInPickupRange)
            {
                GameStatePlayGame.player.PickupAvailable(this);
            }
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
            // A trait conversion registered for this item's UniqueID takes priority over the
            // random roll.
            if (LootManager.TraitConversions.ContainsKey(UniqueID))
            {
                int requiredFillCount;
                return LootManager.TraitConversions[UniqueID].GetUndiscoveredTrait(out requiredFillCount);
            }
            // TraitProbability is a percentage: Next(100) gives 0-99, so 30 gives a 30% chance and
            // 0 never.
            if (BaseGame.randgenerator.Next(100) < TraitProbability)
            {
                return trait;
            }
            return ItemTraitType.NONE;
        }
    }
}
