/*
 * Describes one reputation upgrade by its RepUpgradeType, with two integer fields alongside.
 * GetInfo turns the type into a fixed descriptive sentence.
 */
namespace TopDownEditor
{
    class RepUpgradeEffect
    {
        /// <summary>
        /// This field alone decides the text GetInfo returns.
        /// </summary>
        public RepUpgradeType type;
        public int var1;
        public int Level;

        internal string GetInfo()
        {
            // Each listed enum value maps to one sentence. Any value without a matching case,
            // including one added to RepUpgradeType later, gets the default text instead of
            // throwing.
            switch (type)
            {
                case RepUpgradeType.PRICE_SATISFACTION_AMOUNT: return "Customers will pay slightly higher on your goods";
                case RepUpgradeType.PRICE_SATISFACTION_REP: return "High or low product price affects rep more";
                case RepUpgradeType.HOURLY_CUSTOMER: return "A potential extra customer will show up each hour";
                case RepUpgradeType.REGION_UNLOCK: return "Next region unlocked";
                case RepUpgradeType.ORDER_RATING: return "Can order higher rating items for stock with the ledger";
                case RepUpgradeType.WINDOW_SHOPPER: return "A potential extra window shopper will show up each hour";
                case RepUpgradeType.TRADEIN: return "A potential extra trader will show up each day";
                case RepUpgradeType.ANIMAL_BUYER: return "A potential extra animal buyer will show up each day";
                case RepUpgradeType.SHELF_BROWSER: return "A potential extra shelf browser will show up each day";
                case RepUpgradeType.PREFERRED_TYPE: return "More rep for preferred items of that region";
                case RepUpgradeType.HIGHER_RATED_PREF: return "Customers will go for higher rated preferred items";
                case RepUpgradeType.PATIENCE_MODIFIER: return "Customers will be more patient";
                case RepUpgradeType.ACCEPT_ANYTHING: return "Customers will be more likely to buy anything available";
                case RepUpgradeType.BARTER_CHANCE: return "Customers will be more likely to barter";
                default: return "Undefined rep upgrade type";

            }
        }
    }
}
