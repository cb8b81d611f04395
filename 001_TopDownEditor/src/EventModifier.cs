/*
 * Four enums for event effects: where a game modifier comes from, what it changes, which stat
 * event weather touches, and which weather occurs.
 */
namespace TopDownEditor
{
    /// <summary>
    /// None at 0 stands for a modifier with no source.
    /// </summary>
    public enum EventGameModifierSourceType
    {
        None,
        PearlOnionStory,
        PappyCoweStory,
        HerbertLemonStory,
        GeneratedStory,
    }
    /// <summary>
    /// This enum and the two after it start directly with a real kind, so their default value is
    /// that first member.
    /// </summary>
    public enum EventGameModifierType
    {
        SimShopDiscount,
        PayForGift,
        NoStaminaLossAtFriendshipRating,
        NeverUnhappyWithPayAtFriendshipRating,
        FaeShopDiscount,
    }

    public enum EventWeatherStatType
    {
        Intelligence,
        Stamina,
        Barter,
        Charm,
        Accuracy,
        Strength,
        Constitution,
        Toughness,
        Speed,
        Virility,
        Health,
        StaminaRechargeRate,
    }

    public enum EventWeatherType
    {
        ThickFog,
        HookfingersFog,
    }
}
