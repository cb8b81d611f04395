/*
 * Records what a container item such as a bucket or jar holds: the container's own item ID and
 * rating, the content kind and its star rating, and a fill percentage. A captured creature is also
 * kept as a string it can be rebuilt from. The live creature is left out of XML, and
 * SetupContainedCreature recreates it from that string. The other methods turn the content into an
 * item ID and choose the inventory sprite for each container and content.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;
using MonoProtoFramework;

namespace TopDownEditor
{
    [DebuggerDisplay("{LinkedItemReference.Name} {LinkedItemRating} contains {contents}")]
    public class ItemContainer
    {
        /// <summary>
        /// The container's own pickup UniqueID; it is cast to ItemLookup and used as the key into
        /// the full item lookup.
        /// </summary>
        public int LinkedItemID;
        public int LinkedItemRating;
        public BottleContent contents = BottleContent.EMPTY;
        /// <summary>
        /// Defaults to 1; DoesContentHaveStarRating tells which contents use it.
        /// </summary>
        public int ContentStarRating = 1;
        /// <summary>
        /// Set to 0 by RemoveContents and to 100 by DebugFill.
        /// </summary>
        public int PercentFilled;
        /// <summary>
        /// Taken from creature.ToString() and handed back to SimManager.CreateSim to rebuild the
        /// creature.
        /// </summary>
        public string creatureCreationString;
        [XmlIgnore]
        public ScriptSim_Creature creatureContent;
        /// <summary>
        /// Cached pickup from GetFakeContainer, built on the first call and reused.
        /// </summary>
        private PickupableObject temphack;

        /// <summary>
        /// Only contents listed here have an item form, so EMPTY, CREATURE and the poops do not.
        /// Both GetContentItemID and GetBottleContentFromUniqueId read this one table.
        /// </summary>
        public static Dictionary<BottleContent, ItemLookup> BottleContentToItemLookup = new Dictionary<BottleContent, ItemLookup>
        {
            {BottleContent.HONEY, ItemLookup.Honey },
            {BottleContent.YUM, ItemLookup.Yum },
            {BottleContent.MILK, ItemLookup.Milk },
            {BottleContent.BUMPA_MILK, ItemLookup.Bumpa_Milk },
            {BottleContent.WATER, ItemLookup.Water },
            {BottleContent.BLESSED_WATER, ItemLookup.Blessed_Water },
            {BottleContent.CLEANSING_WATER, ItemLookup.Cleansing_Water },
        };

        public ItemLookup LinkedItemLookup
        {
            get
            {
                return (ItemLookup)LinkedItemID;
            }
        }

        public PickupableObject LinkedItemReference
        {
            get
            {
                return LootManager.FullItemLookup[LinkedItemID];
            }
        }

        /// <summary>
        /// Only the glass jar counts as enclosed, and this value goes to CanPutInBottle.
        /// </summary>
        public bool Enclosed
        {
            get
            {
                return LinkedItemLookup == ItemLookup.Glass_Jar;
            }
        }

        public bool CollectsPoop
        {
            get
            {
                return LinkedItemLookup == ItemLookup.Wooden_Bucket;
            }
        }

        public ItemContainer()
        {

        }

        /// <summary>
        /// Copies the pickup's ID and star rating; contents start as EMPTY.
        /// </summary>
        public ItemContainer(PickupableObject pickup)
        {
            LinkedItemID = pickup.UniqueID;
            LinkedItemRating = pickup.StarRating;
        }

        /// <summary>
        /// Only honey and yum use ContentStarRating.
        /// </summary>
        internal bool DoesContentHaveStarRating()
        {
            switch(contents)
            {
                case BottleContent.HONEY:
                case BottleContent.YUM:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the live creature and its saved string together, so SetupContainedCreature can't
        /// bring the creature back. ContentStarRating is left unchanged.
        /// </summary>
        internal void RemoveContents()
        {
            contents = BottleContent.EMPTY;
            creatureContent = null;
            creatureCreationString = null;
            PercentFilled = 0;
        }

        /// <summary>
        /// Sets only the content and the fill; any creature fields are left as they were.
        /// </summary>
        public void DebugFill(BottleContent content)
        {
            contents = content;
            PercentFilled = 100;
        }

        /// <summary>
        /// Does nothing unless CanPutInBottle, given whether this is the glass jar, allows it. On
        /// success the creature leaves the temporary sims and its string is saved for rebuilding.
        /// </summary>
        internal void TryPuttingCreatureIn(ScriptSim_Creature creature)
        {
            if (creature.CanPutInBottle(Enclosed))
            {
                creatureContent = creature;
                SimManager.RemoveTemporarySim(creature);
                contents = BottleContent.CREATURE;
                creatureCreationString = creature.ToString();
            }
        }

        /// <summary>
        /// Rebuilds the live creature from its saved string. If the contents are EMPTY and there is
        /// still no creature, every content field is cleared, so a leftover fill percentage doesn't
        /// remain.
        /// </summary>
        internal void SetupContainedCreature()
        {
            if (!string.IsNullOrEmpty(creatureCreationString))
            {
                creatureContent = SimManager.CreateSim(creatureCreationString, false) as ScriptSim_Creature;
            }

            if (contents == BottleContent.EMPTY && creatureContent == null)
                RemoveContents();
        }

        internal Sprite GetObjectInventorySprite()
        {
            return BaseGame.allSprites.GetExpandedSprite(LinkedItemReference.spriteIdx);
        }

        /// <summary>
        /// Buckets and the glass jar get a sprite that depends on their content, and any other
        /// container or unmatched content falls back to the plain item sprite. The three waters
        /// share one sprite, as do both milks, so a Copper_Bucket of BLESSED_WATER looks like one
        /// of plain water.
        /// </summary>
        internal Sprite GetInventorySprite()
        {
            //Get the right sprite for the bucket if it's a bucket and contains a specific content
            switch(LinkedItemLookup)
            {
                // These two buckets only have content sprites for pig and sheep poop.
                case ItemLookup.Hiya_s_Synthetic_Bucket:
                    if (contents == BottleContent.PIGPOOP)
                        return BaseGame.allSprites.GetExpandedSprite(36859);
                    if (contents == BottleContent.SHEEPPOOP)
                        return BaseGame.allSprites.GetExpandedSprite(36858);
                    break;
                case ItemLookup.Wooden_Bucket:
                    if (contents == BottleContent.PIGPOOP)
                        return BaseGame.allSprites.GetExpandedSprite(44519);
                    if (contents == BottleContent.SHEEPPOOP)
                        return BaseGame.allSprites.GetExpandedSprite(44524);
                    break;
                case ItemLookup.Tin_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44505);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44510);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44515);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44752);
                    break;
                // The jar is the only container here with its own sprite for EMPTY.
                case ItemLookup.Glass_Jar:
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44333);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44216);
                    if (contents == BottleContent.WATER || contents == BottleContent.CLEANSING_WATER || contents == BottleContent.BLESSED_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44332);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44387);
                    if (contents == BottleContent.EMPTY)
                        return BaseGame.allSprites.GetExpandedSprite(44762);
                    break;
                case ItemLookup.Copper_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44506);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44511);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44516);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44753);
                    break;
                case ItemLookup.Luminium_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44763);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44764);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44765);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44766);
                    break;
                case ItemLookup.Shadderwryth_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44736);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44737);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44738);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44756);
                    break;
                case ItemLookup.Zinc_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44508);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44513);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44518);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44755);
                    break;
                case ItemLookup.Iron_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44508);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44513);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44518);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44755);
                    break;
                case ItemLookup.Abysstone_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44745);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44746);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44747);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44759);
                    break;
                case ItemLookup.Hyalite_Bucket:
                    if (contents == BottleContent.WATER || contents == BottleContent.BLESSED_WATER || contents == BottleContent.CLEANSING_WATER)
                        return BaseGame.allSprites.GetExpandedSprite(44748);
                    if (contents == BottleContent.MILK || contents == BottleContent.BUMPA_MILK)
                        return BaseGame.allSprites.GetExpandedSprite(44749);
                    if (contents == BottleContent.HONEY)
                        return BaseGame.allSprites.GetExpandedSprite(44750);
                    if (contents == BottleContent.YUM)
                        return BaseGame.allSprites.GetExpandedSprite(44760);
                    break;
            }

            return GetObjectInventorySprite();
        }

        //This is so gross. We need access to a full sim in the menu, so we create a new harvestable thingo
        internal PickupableObject GetFakeContainer()
        {
            // Built once from the linked ID and rating, with a SlotMappingBottle wrapping this
            // container. Later calls return the same object even if LinkedItemID has changed
            // since.
            if (temphack == null)
            {
                temphack = LootManager.GetNewPickupableBasedOnID(LinkedItemID, LinkedItemRating);
                temphack.bottle = new SlotMappingBottle(this);
            }

            return temphack;
        }

        /// <summary>
        /// Returns -1 for any content without an item form, such as EMPTY or CREATURE.
        /// </summary>
        internal int GetContentItemID()
        {
            if (BottleContentToItemLookup.ContainsKey(contents) == false)
                return -1;

            return (int)BottleContentToItemLookup[contents];
        }

        /// <summary>
        /// Reverse of the table, found by a linear scan. For example, the ID of ItemLookup.Milk
        /// gives MILK, and an ID that isn't a content item gives null.
        /// </summary>
        public static BottleContent? GetBottleContentFromUniqueId(int pickupableObjectUniqueId)
        {
            foreach (var kvp in BottleContentToItemLookup)
            {
                ItemLookup lookupToCheck = (ItemLookup)pickupableObjectUniqueId;
                if (kvp.Value == lookupToCheck)
                    return kvp.Key;
            }

            return null;
        }
    }
}
