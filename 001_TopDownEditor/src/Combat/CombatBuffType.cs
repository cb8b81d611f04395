/*
 * Lists the temporary buffs and debuffs that hold only during combat, one value per source:
 * wishing well and goddess effects, enemy and player moves, ore wards and charms, per-animal
 * player buffs, enemy debuffs and loot buffs, and CombatTrait for entity traits. Values are
 * implicit integers from 0 in declaration order.
 */
using System.Linq;

namespace TopDownEditor.Combat
{
    //Buffs/debuffs that are applied, but only in combat and not as a post-combat effect
    public enum CombatBuffType
    {
        WishingWellStats,
        TemporaryShield,
        TempDoubleLoot,
        TempTripleLoot,
        TempDoubleDamage,
        TempBowLevel,
        TempSwordLevel,
        GoddessFreeResurrection,
        GoddessRecoverUsedItem,
        GoddessLowerEnemyCrit,
        GoddessArrowsPerRoom,
        GoddessChanceNoLoot,
        GoddessLootLoseStars,
        StaminaDrained,
        StaminaUp,
        LobPoisonNode,
        NobRally,
        NymphStickyBlob,
        CroakerToadInTheHole,
        CroakerFrogChorus,
        WaterHagRaindropDead,
        GreaterNobRallyingRoar,
        GreaterNobBerzerkBellow,
        BarghestHowlsMovingAssault,
        NightHagLanternOfProtection,
        MorwennaEffigy,
        PlayerStinkBomb,
        PlayerToughSkinPowder,
        PlayerYumJar,
        TinWard,
        ZincWard,
        CopperWard,
        IronWard,
        LuminiumWard,
        HyaliteWard,
        ShadderwrythWard,
        AbysstoneWard,
        /// <summary>
        /// Charms follow a different metal order from the wards, so a fixed offset does not map a
        /// ward to its charm: IronWard is 3 after TinWard, but IronCharm is 6 after TinCharm.
        /// </summary>
        TinCharm,
        ZincCharm,
        CopperCharm,
        LuminiumCharm,
        ShadderwrythCharm,
        HyaliteCharm,
        IronCharm,
        AbysstoneCharm,
        DogPlayerBuff,
        CatHagDebuff,
        CatPlayerBuff,
        PigPlayerBuff,
        OwlPlayerBuff,
        BumpaPlayerBuff,
        SheepEnemyDebuff,
        SheepEweEnemyDebuff,
        SheepRamEnemyDebuff,
        DogLootBuff,
        CatLootBuff,
        PigLootBuff,
        SheepLootBuff,
        BumpaLootBuff,
        OwlLootBuff,
        //Buff/debuff from entity traits
        CombatTrait,
    }
}
