/*
 * Holds one sim's persistent state: the chat queue, likes and hates, permanent traits, a daily
 * gift request and assorted daily flags. HandleNewDay is the daily entry point. It rerolls the
 * favour offer, the chat seed and the gift request. SimChatData keeps queued lines unique by key,
 * and each new line discards every queued line not marked important. Trait queries merge the
 * permanent traits with the current buff, and the gift request feeds back into them to bias its
 * own chance.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;
using System.Collections.Generic;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Screens;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Win32;
using TopDownEditor.Combat;
using Newtonsoft.Json;
using Steamworks;
using System.Linq;

namespace TopDownEditor
{
    public class SimSaveData
    {
        internal static int DEFAULT_REPEAT_DAY_COUNT = 7;

        public SimChatData simChatData = new SimChatData();

        public List<SimPersonalities> Personalities = new List<SimPersonalities>();
        /// <summary>
        /// Likes and Hates hold item IDs as ints; babies get ItemLookup values cast to int.
        /// </summary>
        public List<int> Likes = new List<int>();
        public List<int> Hates = new List<int>();
        /// <summary>
        /// ItemTrait values stored as ints; see SetupTraits.
        /// </summary>
        public List<int> PermTraits = new List<int>();

        /// <summary>
        /// Liked item IDs already given to this sim; AddGiftedLike does not skip repeats.
        /// </summary>
        public List<int> LikesGifted = new List<int>();

        /// <summary>
        /// The trait this sim is asking for today, or ItemTrait.None when it asks for nothing.
        /// </summary>
        public class GiftRequestData
        {
            public ItemTrait trait;

            /// <summary>
            /// Pool the requested trait is drawn from, with equal chance for each entry.
            /// </summary>
            private static readonly ItemTrait[] PossibleTraits = new ItemTrait[]
            {
                ItemTrait.Stamina, ItemTrait.Intelligence, ItemTrait.Strength, ItemTrait.Barter,
                ItemTrait.Charm, ItemTrait.Accuracy, ItemTrait.Clumsiness, ItemTrait.Constitution,
                ItemTrait.Toughness, ItemTrait.Speed, ItemTrait.Sedative, ItemTrait.Virility,
                ItemTrait.Healing, ItemTrait.Insomnia, ItemTrait.Digestive, ItemTrait.Flatulence,
                ItemTrait.Bravery, ItemTrait.Truth, ItemTrait.Illusion, ItemTrait.Scent, ItemTrait.Stench,
                ItemTrait.AntiSickness, ItemTrait.Cursed, ItemTrait.Friendly, ItemTrait.Positivity,
                ItemTrait.Negativity, ItemTrait.Gossip, ItemTrait.Growth, ItemTrait.Shrinking
            };

            /// <summary>
            /// Does not roll a request; trait stays at its default until NewDay runs.
            /// </summary>
            public GiftRequestData()
            {

            }

            public GiftRequestData(ScriptSimBase sim)
            {
                NewDay(sim);
            }

            /// <summary>
            /// Clears the request, then asks for a trait with a 25% base chance adjusted by the
            /// sim's buffs. Next(100) gives 0–99. A Gossip intensity of 3 adds 6, so chance &lt; 31
            /// passes 31% of the time. A Paranoid intensity of 2 subtracts 4, giving 21%.
            /// ForceTraitGift skips the roll.
            /// </summary>
            public void NewDay(ScriptSimBase sim)
            {
                trait = ItemTrait.None;

                int chance = BaseGame.randgenerator.Next(100);
                int buffModifier = GetSimBuffChanceModifier(sim.saveData);
                if (chance < 25 + buffModifier || NewUI.Screens.Chat.ForceTraitGift)
                {
                    trait = PossibleTraits[BaseGame.randgenerator.Next(PossibleTraits.Length)];

                    //Young sims shouldn't ask for these traits.
                    if (sim.LifeStage < ScriptSimBase.LifeStages.Child)
                    {
                        if (trait == ItemTrait.Sober || trait == ItemTrait.Drunk || trait == ItemTrait.Virility)
                            trait = ItemTrait.None;
                    }
                }
            }

            /// <summary>
            /// Gossip is checked first, so a sim with both ignores Paranoid. With intensity capped
            /// at 5 the result ranges from -10 to +10.
            /// </summary>
            private int GetSimBuffChanceModifier(SimSaveData data)
            {
                if (data.HasItemTraitActive(ItemTrait.Gossip))
                    return data.GetTraitIntensity(ItemTrait.Gossip) * 2;
                else if (data.HasItemTraitActive(ItemTrait.Paranoid))
                    return data.GetTraitIntensity(ItemTrait.Paranoid) * -2;

                return 0;
            }
        }

        public enum TextType
        {
            WholeGroup = 0,
            RandomLine = 1,
            SpecificLine = 2,
            HintCharm = 3,
        }

        /// <summary>
        /// Key of the repeating line, "" when there is none.
        /// </summary>
        internal string RepeatLine
        {
            get { return simChatData.RepeatLine != null ? simChatData.RepeatLine.TextKey : ""; }
        }

        /// <summary>
        /// Key of the next queued line, "" when none is queued.
        /// </summary>
        internal string ThingToSay
        {
            get { return simChatData.lines.Count > 0 ? simChatData.lines[0].TextKey : ""; }
        }


        /// <summary>
        /// Queue of lines a sim will say; lines[0] is the next one and is what ThingToSay reports.
        /// </summary>
        public class SimChatData
        {
            public class SimChatLine
            {
                [System.Xml.Serialization.XmlAttribute]
                public string TextKey;
                [System.Xml.Serialization.XmlAttribute]
                public TextType textType;
                [System.Xml.Serialization.XmlAttribute]
                public bool important;
                [System.Xml.Serialization.XmlAttribute]
                public int lineID = -1;
                [System.Xml.Serialization.XmlAttribute]
                public TextContextType ContextType;

                internal DialogueBox.Colors DialogueColor()
                {
                    // The key test ignores case and wins over ContextType, so a Story line whose
                    // key contains "npcstory" gets NPCStory.
                    if (this.TextKey.ToLowerInvariant().Contains("npcstory"))
                    {
                        return DialogueBox.Colors.NPCStory;
                    }

                    if (this.ContextType == TextContextType.Story)
                    {
                        return DialogueBox.Colors.Story;
                    }

                    return DialogueBox.Colors.Neutral;
                }

                internal string GetInfoAboutLine()
                {
                    // HintCharm has no case here and falls through to the fallback text.
                    switch (textType)
                    {
                        case TextType.WholeGroup: return "Say Whole Group";
                        case TextType.RandomLine: return "Say Random Line";
                        case TextType.SpecificLine: return string.Format("Say Line {0}", lineID);
                    }
                    return "Unexpected text type";
                }

                internal NewUI.DialogueConversation.Modes GetDialogueConversationType()
                {
                    switch (textType)
                    {
                        case TextType.WholeGroup:
                            return NewUI.DialogueConversation.Modes.WholeGroup;
                        case TextType.RandomLine:
                        case TextType.SpecificLine:
                        // HintCharm, like any unlisted type, maps to Single.
                        default:
                            return NewUI.DialogueConversation.Modes.Single;
                    }
                }
            }

            public List<SimChatLine> lines = new List<SimChatLine>();
            /// <summary>
            /// Kept apart from the queue; ClearAllLines and the removal methods leave it alone.
            /// </summary>
            public SimChatLine RepeatLine;

            /// <summary>
            /// A key already queued makes the call a no-op, even if the new line differs in
            /// importance or type. Otherwise every unimportant line is dropped before appending.
            /// Example: queue [A important, B not], adding C gives [A, C].
            /// </summary>
            public void AddLineToSay(string key, TextType type, bool important = false, int lineID = -1, TextContextType contextType = TextContextType.General)
            {
                if (HasLine(key))
                {
                    return;
                }

                //Remove any unimportant lines first.
                ClearUnimportantLines();

                lines.Add(new SimChatLine
                {
                    TextKey = key,
                    important = important,
                    lineID = lineID,
                    textType = type,
                    ContextType = contextType
                });
            }

            public void SetRepeatingLine(string key, TextType type, int lineID = -1, TextContextType contextType = TextContextType.General)
            {
                // Replaces any previous repeat line and is always marked not important.
                RepeatLine = new SimChatLine
                {
                    TextKey = key,
                    important = false,
                    lineID = lineID,
                    textType = type,
                    ContextType = contextType
                };
            }

            public void ClearRepeatLine()
            {
                RepeatLine = null;
            }

            public void AddWholeGroupToSay(string key, bool important, TextContextType contextType = TextContextType.General)
            {
                AddLineToSay(key, TextType.WholeGroup, important, contextType: contextType);
            }

            public void AddRandomLineToSay(string key, bool important)
            {
                AddLineToSay(key, TextType.RandomLine, important);
            }

            public void AddSpecificLineToSay(string key, bool important, int lineID, TextContextType contextType = TextContextType.General)
            {
                AddLineToSay(key, TextType.SpecificLine, important, lineID, contextType);
            }

            /// <summary>
            /// Empties the queue, important lines included, so this line becomes the only and next
            /// one with lineID -1.
            /// </summary>
            public void OverrideImportantLineToSay(string key, TextType type, TextContextType contextType = TextContextType.General)
            {
                ClearAllLines();
                lines.Add(new SimChatLine
                {
                    TextKey = key,
                    important = true,
                    lineID = -1,
                    textType = type,
                    ContextType = contextType
                });
            }

            public void ClearAllLines()
            {
                lines.Clear();
            }

            private void ClearUnimportantLines()
            {
                // Walking backwards means RemoveAt never shifts an entry still to be visited.
                for (int i = lines.Count - 1; i >= 0; i--)
                {
                    if (!lines[i].important)
                    {
                        lines.RemoveAt(i);
                    }
                }
            }

            internal void DrawDebug(BaseGame game)
            {
                // Lines are listed from y 240 down in 25-pixel steps, right-aligned 20 pixels from
                // the window's right edge.
                int y = 240;
                for (int i = 0; i < lines.Count; i++)
                {
                    game.DrawStyledString(lines[i].TextKey + " - " + (lines[i].important ? "Important" : "Not important") + " - " + lines[i].GetInfoAboutLine() + " - ",
                        new Vector2(BaseGame.GameWindowWidth - 20, y), TextStyleEnum.GUI_SMALLTEXT, TextAlignment.TOP_RIGHT);

                    y += 25;
                }
            }

            /// <summary>
            /// Removes only the first line with a matching key.
            /// </summary>
            internal void RemoveLine(string key)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].TextKey == key)
                    {
                        lines.RemoveAt(i);
                        return;
                    }
                }
            }

            /// <summary>
            /// Matches the argument against TextKey.
            /// </summary>
            internal bool HasLine(string lineID)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].TextKey == lineID)
                    {
                        return true;
                    }
                }
                return false;
            }

            internal bool HasImportantLine()
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].important)
                    {
                        return true;
                    }
                }
                return false;
            }

            internal bool HasTextContextTypeLine(TextContextType type)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].ContextType == type)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Returns the first line with that context type and takes it out of the queue; null if
            /// none.
            /// </summary>
            internal SimChatLine GetAndRemoveTextContextTypeLine(TextContextType type)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].ContextType == type)
                    {
                        var line = lines[i];
                        this.lines.RemoveAt(i);
                        return line;
                    }
                }
                return null;
            }

            internal void RemoveFirstLine()
            {
                if (lines.Count > 0)
                {
                    lines.RemoveAt(0);
                }
            }

            internal void RemoveLine(SimChatLine line)
            {
                // No Equals override is shown for SimChatLine, so this matches the same object,
                // not an equal key.
                if (lines.Contains(line))
                {
                    lines.Remove(line);
                }
            }

            internal bool HasNoLines()
            {
                return lines.Count == 0;
            }

            internal bool HasLines()
            {
                return lines.Count > 0;
            }

            /// <summary>
            /// Renames only the first match and keeps its type, importance and position.
            /// </summary>
            internal void ReplaceLine(string oldkey, string newkey)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].TextKey == oldkey)
                    {
                        lines[i].TextKey = newkey;
                        return;
                    }
                }
            }

            /// <summary>
            /// Keeps the first occurrence of each key. After a removal, j-- re-checks the slot that
            /// shifted down. Example: [A,B,A,A] becomes [A,B].
            /// </summary>
            internal void ClearDuplicates()
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    for (int j = i + 1; j < lines.Count; j++)
                    {
                        if (lines[j].TextKey == lines[i].TextKey)
                        {
                            lines.RemoveAt(j);
                            j--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Serialized as XML attributes rather than elements.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public bool giftedThatDay;
        [System.Xml.Serialization.XmlAttribute]
        public bool GivenGiftMail;
        [System.Xml.Serialization.XmlAttribute]
        public bool GivenLoveGiftMail;

        /// <summary>
        /// Combines the day's seed with the current TimeOfDay, so the value changes as TimeOfDay
        /// advances while DailyChatSeed stays fixed for the day.
        /// </summary>
        public int DailyChatSeedOffsetByHour => DailyChatSeed + GameStatePlayGame.TimeOfDay;
        public int SkinColor;
        public int HairColor;
        public int ClothesColor;

        public GiftRequestData giftRequestData;

        public int DailyChatSeed;
        public bool Ill;
        public int InjuredState;

        public int HappinessCumulative;
        public int InfoRevealedThisSeason;

        public Worker workerSetup;
        public List<Stock> GatheredItems;

        public BuffEffect CurrentBuff;
        public NPCOrderRota orderRota;

        public BabyMood babyMood;

        public Birthdate DOB;

        public bool ShouldOfferFavour;
        public bool HadFavourForDay;

        public string AutoTalk;

        #region Update Methods

        internal void AdjustEnergy(ScriptSimBase sim, double amount)
        {
            // Without a workerSetup the energy change is dropped.
            if (this.workerSetup != null)
            {
                this.workerSetup.AdjustEnergy(amount);
            }
        }

        internal void SetAutoTalk(string autotalkTag)
        {
            AutoTalk = autotalkTag;
        }

        internal void ClearAutoTalk()
        {
            AutoTalk = null;
        }

        /// <summary>
        /// Daily reset. There is a 1-in-10 chance to offer a favour. The roll is then overridden to
        /// false for Woemarsh sims once that region is friendly, and for listed secret characters.
        /// </summary>
        internal void HandleNewDay(ScriptSimBase sim)
        {
            HadFavourForDay = false;
            ShouldOfferFavour = BaseGame.randgenerator.Next(10) == 0;

            if(sim.GetAssociatedRegionRep() == RegionRep.WOEMARSH)
            {
                if (GameStatePlayGame.saveData.WoemarshFriendly)
                {
                    ShouldOfferFavour = false;
                }
            }

            if (UI_NPCOverview.SpecialSecretCharacter.Contains(sim.UniqueID))
            {
                ShouldOfferFavour = false;
            }

            // New seed in the range 0 to int.MaxValue - 1, used by DailyChatSeedOffsetByHour.
            this.DailyChatSeed = BaseGame.randgenerator.Next(int.MaxValue);

            // The request object is created on the first new day and rerolled in place after that.
            if (this.giftRequestData == null)
            {
                this.giftRequestData = new GiftRequestData(sim);
            }
            else
            {
                this.giftRequestData.NewDay(sim);
            }

            // Reset whenever CURRENT_DAY is 1.
            if(GameStatePlayGame.CURRENT_DAY == 1)
            {
                this.InfoRevealedThisSeason = 0;
            }
        }

        /// <summary>
        /// Picks 3 distinct likes from a fixed list of 11 items, removing each pick so none
        /// repeats. It then picks 3 hates from the giftable pool, re-rolling any ID already in
        /// either list. The re-roll loop only ends once the pool yields an unused ID.
        /// </summary>
        internal void SetupBabyLikesDislikes()
        {
            List<ItemLookup> items = new List<ItemLookup>()
            {
                ItemLookup.Candy_Hare, ItemLookup.Candy_Squirrel, ItemLookup.Milk, ItemLookup.Strawberry, ItemLookup.Blueberry, ItemLookup.Stubby_Custard,
                ItemLookup.Apple, ItemLookup.Pear, ItemLookup.Sugar_Plums, ItemLookup.Grapes, ItemLookup.Tomato
            };

            Likes.Clear();
            Hates.Clear();

            for (int i = 0; i < 3; i++)
            {
                int index = BaseGame.randgenerator.Next(items.Count);
                Likes.Add((int)items[index]);
                items.RemoveAt(index);
            }

            for (int i = 0; i < 3; i++)
            {
                int chosenID = LootManager.GetRandomPickupBasedOnFilter(FilterForItems.TO_GIFT);

                while (Likes.Contains(chosenID) || Hates.Contains(chosenID))
                {
                    chosenID = LootManager.GetRandomPickupBasedOnFilter(FilterForItems.TO_GIFT);
                }

                Hates.Add(chosenID);
            }
        }

        /// <summary>
        /// Draws all six IDs from the food filter minus the exclusion table, re-rolling until each
        /// is new across both lists.
        /// </summary>
        internal void SetupChildLikesDislikes()
        {
            Likes.Clear();
            Hates.Clear();

            for (int i = 0; i < 3; i++)
            {
                int randomItemID = GetRandomItemForLikeDislike();

                while (Likes.Contains(randomItemID) || Hates.Contains(randomItemID))
                    randomItemID = GetRandomItemForLikeDislike();

                Likes.Add(randomItemID);
            }

            for (int i = 0; i < 3; i++)
            {
                int randomItemID = GetRandomItemForLikeDislike();

                while (Likes.Contains(randomItemID) || Hates.Contains(randomItemID))
                    randomItemID = GetRandomItemForLikeDislike();

                Hates.Add(randomItemID);
            }
        }

        internal static int GetRandomItemForLikeDislike()
        {
            return LootManager.GetRandomPickupBasedOnFilter(FilterForItems.FOOD, LootTableIDLookup.LikeDislikeExclusions);
        }

        internal void SetupTraits(List<ItemTrait> traits)
        {
            // Replaces the permanent traits rather than adding to them.
            PermTraits.Clear();

            for (int i = 0; i < traits.Count; i++)
            {
                PermTraits.Add((int)traits[i]);
            }
        }

        /// <summary>
        /// Permanent traits count only when they are not stat traits; stat traits are active only
        /// through a current TraitEffect buff.
        /// </summary>
        internal bool HasItemTraitActive(ItemTrait trait)
        {
            if (!ItemTraitManager.IsStatTrait(trait) && PermTraits.Contains((int)trait))
                return true;

            if (this.CurrentBuff is TraitEffect traitBuff)
            {
                return traitBuff.GetItemTraits().Contains(trait);
            }

            return false;
        }

        /// <summary>
        /// A permanent non-stat trait is worth 3, and a current buff with the trait adds its star
        /// rating. The total is capped at 5; for example 3 + 4 stars gives 5.
        /// </summary>
        internal int GetTraitIntensity(ItemTrait trait)
        {
            int intensity = 0;

            if (!ItemTraitManager.IsStatTrait(trait) && PermTraits.Contains((int)trait))
            {
                //Use Permanent traits (except stats)
                intensity = 3;
            }

            if (this.CurrentBuff != null)
            {
                if (this.CurrentBuff.HasTrait(trait))
                    intensity += (int)this.CurrentBuff.GetStarRating();
            }

            return Math.Min(5, intensity);
        }

        internal bool HasGiftedLikeBefore(int itemID)
        {
            return LikesGifted.Contains(itemID);
        }

        internal void AddGiftedLike(int itemID)
        {
            LikesGifted.Add(itemID);
        }
        #endregion
    }
}
