/*
 * Stores a sim's weekly rota of orders, seven days of eight slots each, along with a mood score
 * and gathering progress. The current order is looked up from the current day modulo 7 and from
 * TimeOfDay divided by 3. That order is then mapped to the activity the sim should perform. Mood
 * is kept within 1..15 and split into four bands. The display text and IsMood use the same bands.
 */
using Microsoft.Xna.Framework;
using System;

namespace TopDownEditor
{
    public class NPCOrderRota
    {
        /// <summary>
        /// There is one entry per weekday. Each slot holds an order's integer value.
        /// </summary>
        public NPCOrderSlots[] orders = new NPCOrderSlots[7];
        /// <summary>
        /// Starts at 8, in the neutral band. AdjustMood keeps it within 1..15.
        /// </summary>
        public int Mood = 8;
        public GatherLevelling gatherLevelling = new GatherLevelling();

        public NPCOrderRota()
        {
            for(int i = 0; i < orders.Length; i++)
            {
                orders[i] = new NPCOrderSlots();
            }
        }

        public string MoodDisplayString()
        {
            // Bands: 1-5 bad, 6-10 neutral, 11-14 good, 15 excellent.
            if (Mood <= 5)
            {
                return TextManager.Get("UI_Stats_Mood_Bad");
            }
            else if (Mood <= 10)
            {
                return TextManager.Get("UI_Stats_Mood_Neutral");
            }
            else if (Mood <= 14)
            {
                return TextManager.Get("UI_Stats_Mood_Good");
            }
            return TextManager.Get("UI_Stats_Mood_Excellent");
        }

        internal int GetOrderForSlot(int day, int slotInDay)
        {
            // A day of 7 or more, or a slot of 8 or more, throws this exception. Negative values
            // fail inside the array access instead.
            if (orders.Length > day && slotInDay < 8)
            {
                return orders[day].Slots[slotInDay];
            }
            throw new Exception("Unexpected order slot");
        }

        internal void SetOrderForSlot(int day, int slotInDay, int order)
        {
            if (orders.Length > day && slotInDay < 8)
            {
                orders[day].Slots[slotInDay] = order;
            }
            else
            {
                throw new Exception("Unexpected order slot");
            }
        }

        internal NewUI.Screens.FamilyOrders_Orders.Orders GetOrderForCurrentHour()
        {
            // Days count from 1, so day 8 maps back to index 0. A TimeOfDay of 14 gives slot 4.
            return (NewUI.Screens.FamilyOrders_Orders.Orders) GetOrderForSlot((GameStatePlayGame.CURRENT_DAY - 1) % 7, GetRelevantSlotForCurrentTime());
        }

        internal SimActivity GetActivityForCurrentHour()
        {
            var order = GetOrderForCurrentHour();
            switch (order)
            {
                // Every cook-for-sale variant maps to the same COOK activity. Any order not listed
                // here falls through to STAY.
                case NewUI.Screens.FamilyOrders_Orders.Orders.CareForPets:
                    return SimActivity.PETS;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CollectHoney:
                    return SimActivity.GET_HONEY;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForFamily:
                    return SimActivity.FAMILY_COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.MealBreak:
                    return SimActivity.MEALBREAK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.Farm:
                    return SimActivity.FARMING;
                case NewUI.Screens.FamilyOrders_Orders.Orders.Garden:
                    return SimActivity.GARDEN;
                case NewUI.Screens.FamilyOrders_Orders.Orders.MakeOffering:
                    return SimActivity.OFFERING;
                case NewUI.Screens.FamilyOrders_Orders.Orders.MilkCow:
                    return SimActivity.MILKCOW;
                case NewUI.Screens.FamilyOrders_Orders.Orders.Relax:
                    return SimActivity.RELAX;
                case NewUI.Screens.FamilyOrders_Orders.Orders.Sleep:
                    return SimActivity.SLEEP;
                case NewUI.Screens.FamilyOrders_Orders.Orders.KidsExplore:
                    return SimActivity.EXPLORE;
                case NewUI.Screens.FamilyOrders_Orders.Orders.KidsSocialise:
                    return SimActivity.SOCIALISE;
                case NewUI.Screens.FamilyOrders_Orders.Orders.KidsStudy:
                    return SimActivity.STUDY;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Bread:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Jam:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Pie:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Pudding:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Sandwich:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Soup:
                    return SimActivity.COOK;
                case NewUI.Screens.FamilyOrders_Orders.Orders.CookForSale_Stew:
                    return SimActivity.COOK;
            }
            return SimActivity.STAY;

        }

        private int GetRelevantSlotForCurrentTime()
        {
            return GameStatePlayGame.TimeOfDay / 3;
        }

        internal void AdjustMood(int amount)
        {
            Mood = MathHelper.Clamp(Mood + amount, 1, 15);
        }

        internal bool IsMood(Mood mood)
        {
            // These bands match the MoodDisplayString thresholds, so the two never disagree.
            switch (mood)
            {
                case TopDownEditor.Mood.Bad:
                    return Mood < 6;
                case TopDownEditor.Mood.Neutral:
                    return Mood >= 6 && Mood < 11;
                case TopDownEditor.Mood.Good:
                    return Mood >= 11 && Mood < 15;
                case TopDownEditor.Mood.Excellent:
                    return Mood == 15;
            }
            return false;
        }

        internal void UpdateForAdult()
        {
            for(int i =0; i < orders.Length; i++)
            {
                for(int s = 0; s < orders[i].Slots.Length; s++)
                {
                    // Replaces the raw order values 11, 12 and 13 with 9 in every slot of every
                    // day.
                    if(orders[i].Slots[s] == 13 || orders[i].Slots[s] == 11 || orders[i].Slots[s] == 12)
                    {
                        orders[i].Slots[s] = 9;
                    }
                }
            }
        }
    }

    public class NPCOrderSlots
    {
        /// <summary>
        /// Every new rota is filled from the Carefree preset, with one value per slot.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public int[] Slots = new int[8];

        public NPCOrderSlots()
        {
            for (int i = 0; i < 8; i++)
            {
                Slots[i] = (int)NewUI.Screens.FamilyOrders_Orders.Presets[NewUI.Screens.FamilyOrders_Orders.PresetNames.Carefree][i];
            }
        }

    }
}
