/*
 * Holds one shopper type's hourly quota and chance settings and decides, call by call, whether
 * that shopper may appear. The Counter fields are designer settings, while the XmlIgnore fields
 * are runtime state that Reset clears each hour. ReadyToSpawn combines an optional CanSpawn gate,
 * the quota from GetSpawnRatePerHour and a limited run of percentage rolls; the caller, not
 * ReadyToSpawn, counts a success in SpawnedThisHour. GenerateOutOfLevelForHour plays a whole hour
 * through the same logic in one call.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System;
using System.Xml.Serialization;

namespace TopDownEditor
{
    public class ShopperSpawner
    {
        /// <summary>
        /// Optional gate; null means always allowed. ShopSpawner.LinkShop sets it, and it is not
        /// serialized.
        /// </summary>
        [XmlIgnore]
        public Func<bool> CanSpawn;
        [XmlIgnore]
        public string CantSpawnReason;

        /// <summary>
        /// Slots used against this hour's quota, including slots forfeited when the rolls run out
        /// or the gate blocks an off-level hour.
        /// </summary>
        [XmlIgnore]
        public int SpawnedThisHour;
        /// <summary>
        /// Rolls taken since the last success or forfeit.
        /// </summary>
        [XmlIgnore]
        public int ChancesUsedForSpawn;

        [Counter(1, 100)]
        public int ChanceOfSpawn = 100;
        [Counter(1, 100)]
        public int ChancesPerSpawn = 100;
        [Counter(0, 40)]
        public int SpawnRatePerHour = 1;
        public ScriptedBehaviours shopperBehaviour = ScriptedBehaviours.ApothecaryPatient;

        /// <summary>
        /// Set by Reset; while null, GetSpawnRatePerHour returns the base rate.
        /// </summary>
        Shop linkedShop;
        private const double ExtraSpecialisationShopperFactor = 2;

        public ShopperSpawner() { }
        public ShopperSpawner(ScriptedBehaviours shopperType)
        {
            shopperBehaviour = shopperType;
        }

        /// <summary>
        /// Example: SpawnRatePerHour 3 on a BlacksmithCustomer gives 6 when the linked shop's
        /// increased-customers specialisation is active.
        /// </summary>
        public int GetSpawnRatePerHour()
        {
            if (linkedShop != null && IsShopperSuitableForSpecialisation() && linkedShop.IsShopSpecialisationIncreasedCustomersActive())
            {
                return (int)(this.SpawnRatePerHour * ExtraSpecialisationShopperFactor);
            }
            return this.SpawnRatePerHour;
        }

        private bool IsShopperSuitableForSpecialisation()
        {
            switch (shopperBehaviour)
            {
                case ScriptedBehaviours.BlacksmithCustomer:
                case ScriptedBehaviours.BlacksmithCustomerBrowser:
                case ScriptedBehaviours.ShopTradeIn:
                    return true;
            }

            return false;
        }

        private bool CanSpawnMore()
        {
            return SpawnedThisHour < GetSpawnRatePerHour();
        }

        internal void DrawDebug(BaseGame game, ref int ypos)
        {
            // Text switches to the GOOD style once the hourly quota is used.
            game.DrawStyledString(string.Format("{0}", this.shopperBehaviour), new Vector2(10, ypos += 20), (CanSpawnMore()) ? TextStyleEnum.DEFAULT : TextStyleEnum.GOOD, TextAlignment.TOP_LEFT_JUSTIFIED, null);
            game.DrawStyledString(string.Format("Spawned {0} of {1} | Spawn chance {2}% | Chances {3}/{4}", this.SpawnedThisHour, this.GetSpawnRatePerHour(), this.ChanceOfSpawn, this.ChancesUsedForSpawn, this.ChancesPerSpawn), new Vector2(10, ypos += 20), (CanSpawnMore()) ? TextStyleEnum.DEFAULT : TextStyleEnum.GOOD, TextAlignment.TOP_LEFT_JUSTIFIED, null);
            if(CanSpawn != null && !CanSpawn())
                game.DrawStyledString("Can't spawn because " + CantSpawnReason, new Vector2(10, ypos += 20), TextStyleEnum.BAD, TextAlignment.TOP_LEFT_JUSTIFIED, null);
            game.DrawStyledString(string.Format("{0} active in level", SimManager.GetPeopleInLevelWithScript(GameStatePlayGame.GetCurrentMapID(), shopperBehaviour)), new Vector2(10, ypos += 20), TextStyleEnum.DEFAULT, TextAlignment.TOP_LEFT_JUSTIFIED, null);
        }

        /// <summary>
        /// The first else pairs with the inner if. A failed gate gives false, a reached quota gives
        /// false, and otherwise the result is a roll.
        /// </summary>
        internal bool ReadyToSpawn()
        {
            if (CanSpawn == null || CanSpawn())
            if (CanSpawnMore())
            {
                return CheckSpawnRoll();
            }
            else
                return false;
            else
                return false;
        }

        /// <summary>
        /// Each call spends one of ChancesPerSpawn rolls and succeeds when Next(100), from 0 to 99,
        /// is below ChanceOfSpawn, so a value of 100 always succeeds. Example: ChanceOfSpawn 25 and
        /// ChancesPerSpawn 3 give three rolls; if all miss, the fourth call resets the rolls, adds
        /// one to SpawnedThisHour and returns false.
        /// </summary>
        private bool CheckSpawnRoll()
        {
            if (ChancesUsedForSpawn < ChancesPerSpawn)
            {
                ChancesUsedForSpawn++;
                if (BaseGame.randgenerator.Next(100) < ChanceOfSpawn)
                {
                    ChancesUsedForSpawn = 0;
                    return true;
                }
                else
                    return false;
            }
            else
            {
                ChancesUsedForSpawn = 0;
                SpawnedThisHour++;
                return false;
            }
        }

        /// <summary>
        /// Settles a whole hour at once and returns how many shoppers appeared. Every pass either
        /// spends a roll or raises SpawnedThisHour, and rolls run out after ChancesPerSpawn misses,
        /// so the loop ends once the quota is used up. A blocked gate uses one slot per pass.
        /// </summary>
        internal int GenerateOutOfLevelForHour()
        {
            int count = 0;
            while (CanSpawnMore())
            {
                if (CanSpawn != null && !CanSpawn())
                {
                    SpawnedThisHour++;
                }
                else if (ReadyToSpawn())
                {
                    SpawnedThisHour++;
                    count++;
                }         
            }

            return count;
        }

        /// <summary>
        /// Clears only the hourly counters; CanSpawn and CantSpawnReason keep their values.
        /// </summary>
        internal void Reset(Shop linkedShop)
        {
            this.linkedShop = linkedShop; //Ugly but, it's fine.  I feel like there's a better way to do settings that need resetting
            SpawnedThisHour = 0;
            ChancesUsedForSpawn = 0;
        }

        /// <summary>
        /// Copies the four settings only; the gate, the runtime counters and the linked shop start
        /// empty.
        /// </summary>
        internal ShopperSpawner CreateCopy()
        {
            ShopperSpawner spawner = new ShopperSpawner();
            spawner.ChanceOfSpawn = this.ChanceOfSpawn;
            spawner.SpawnRatePerHour = this.SpawnRatePerHour;
            spawner.shopperBehaviour = this.shopperBehaviour;
            spawner.ChancesPerSpawn = this.ChancesPerSpawn;
            return spawner;
        }

        /// <summary>
        /// Behaviour is not copied; ShopSpawner.CopySpawnInfo matches on it before calling.
        /// </summary>
        internal void CopyInfo(ShopperSpawner shopperSpawner)
        {
            this.ChanceOfSpawn = shopperSpawner.ChanceOfSpawn;
            this.SpawnRatePerHour = shopperSpawner.SpawnRatePerHour;
            this.ChancesPerSpawn = shopperSpawner.ChancesPerSpawn;
        }
    }
}
