/*
 * Lists test modes for single features such as cooking tools, the blacksmith, the apothecary
 * screens and the UI, closing with a MAX marker.
 */
namespace TopDownEditor
{

    public enum TestModes
    {
        DIALOGUE_TEST,
        COOKING_ALL,
        COOKING_STOVE,
        COOKING_OVEN,
        COOKING_SANDTIMER,
        COOKING_ROLLINGPIN,
        COOKING_GRINDER,

        SQUEAL,
        LEDGER,

        MUSIC_TEST,

        BLACKSMITH_TUTORIAL,
        BLACKSMITH_APPRENTICE,
        BLACKSMITH_SELL,
        BLACKSMITH_STOCK,


        APOTH,
        GRINDING,
		LEMONADE,

        DPAD,

        SELLING,
        INVENTORY,
        CALENDAR,
        TASKCREATE,
        CHATSYSTEM,
        MONUMENT,
        PROGRESS,
        TAX,
        GIFTING,
        FONTTEST,
        RANDOMVILLAGERTEST,
        NEWINTERACT,
        MARRIAGEDATE,
        DIGGING,
        LARDER,
        SCHEDULER,
        FLOURMILL,
        BUYING,
        WHEEL,
        FAMILYSECRET,

        SACK,

        STATUS,
        NEW_UI,

        NEWSPRITES,

        APOTHECARY_CHAT,    // special mode used by the chat arrows
        APOTHECARY_RECIPES, // showing plants in garden
        APOTHECARY_RATING,
        APOTHECARY_POTIONS,     // showing plants in table along the bottom
        APOTHECARY_POWDERS,
		APOTHECARY_CREAMS,

        COMBAT_LOADOUT,

        MUSIC_PACKAGING,

        /// <summary>
        /// MAX is 50, one past MUSIC_PACKAGING at 49, so it counts the modes above it; the blank
        /// lines between groups do not affect the numbering.
        /// </summary>
        MAX
    }

}
