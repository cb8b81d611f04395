/*
 * Drives a non-player character: its stats and traits, gift reactions, item requests, chat text
 * and two scripted behaviours, a travelling trader and an intro character. Update keeps a small
 * hit box in step with the sim's position, and UpdateScript sends each frame to the trader or the
 * intro state machine according to Script. Both scripts use one integer scriptState that advances
 * through numbered steps; GetContextID, called when the player chats, both picks the text key and
 * moves the intro on from step 2 to step 3. The static flags BoughtBucket and FinishedFatherIntro
 * are shared by every instance until ResetNPCStates clears them. The hint set queryInfo is built
 * on the first script update, so the query methods rely on UpdateScript having run once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor

{
    /// <summary>
    /// Specialises the script sim base for NPCs; most saved state lives in the inherited saveData,
    /// read and written through the members below.
    /// </summary>
    public class ScriptSim_NPC : ScriptSimBase
    {
        /// <summary>
        /// Init sets Name to "NPC", so this is true for "NPC" unless Name is changed afterwards.
        /// </summary>
        internal override bool IsType(string simType)
        {
            return simType == Name;
        }

        /// <summary>
        /// Offset and size of the hook box relative to the sim's top-left corner; Update adds the
        /// current location to the offset.
        /// </summary>
        private static Rectangle HookableRelativePosition = new Rectangle(15, 10, 15, 15);
        public bool HasWig = true;
        public bool SellingStuff;
        /// <summary>
        /// An absolute position for the NPC. Calculated everytime the NPC updates.
        /// </summary>
        public Rectangle HookableAbsolutePosition;
        /// <summary>
        /// Static, so one purchase counts for every trader instance; set once the trader's list no
        /// longer holds a Bucket.
        /// </summary>
        private static bool BoughtBucket = false;
        public static bool FinishedFatherIntro = false;

        /// <summary>
        /// Stock shown by the trader; GetSellingList hands out this same list, so purchases that
        /// remove items from it are what UpdateTraderScript detects.
        /// </summary>
        private List<PickupableObject> list = new List<PickupableObject>();
        /// <summary>
        /// Hours compared with GameStatePlayGame.TimeOfDay: the trader is present for times from 12
        /// up to but not including 18.
        /// </summary>
        private int TRADER_APPEAR_TIME = 12;
        private int TRADER_DISAPPEAR_TIME = 18;

        /// <summary>
        /// Step of whichever script runs; 0 means not yet started, and each script gives the
        /// numbers its own meaning.
        /// </summary>
        private int scriptState = 0;
        /// <summary>
        /// Game-time seconds when the intro script last spoke, used for the 15, 10, 30 and 1 second
        /// waits; -1 until the first line.
        /// </summary>
        private double StartTalkingTime = -1;
        private bool FirstWaitingLinePlayed = false;
        private double WaitedForTaskReadingStart = -1;
        private bool MentionedReward = false;
        /// <summary>
        /// Names of items this NPC has a hint text for; null until the first script update fills
        /// it.
        /// </summary>
        private HashSet<string> queryInfo;
        /// <summary>
        /// Names already queried; a name is only charged for on its first query and afterwards
        /// CanShowHint returns true for it.
        /// </summary>
        protected HashSet<string> queriedItems = new HashSet<string>();

        /// <summary>
        /// Setup runs before Init so the base Init sees the NPC defaults already in place.
        /// </summary>
        public ScriptSim_NPC(CharacterInfo inAnimInfo) {
            Setup();
            Init(0, 0, inAnimInfo);
        }

        public ScriptSim_NPC(int x, int y, CharacterInfo inAnimInfo) {
            Setup();
            Init(x, y, inAnimInfo);
        }

        public ScriptSim_NPC(CharacterInfo inAnimInfo, SimRoutine inRoutine) : this(0, 0, inAnimInfo, inRoutine)
        {
        }

        /// <summary>
        /// The routine is set before Init, which links it back to this sim.
        /// </summary>
        public ScriptSim_NPC(int x, int y, CharacterInfo inAnimInfo, SimRoutine inRoutine) {
            // Assigned before Init so the base Init finds the routine and can link it to this sim.
            routine = inRoutine;
            Setup();
            Init(x, y, inAnimInfo);
        }

        /// <summary>
        /// Ages at which a sim stops being a baby, a child and an adult.
        /// </summary>
        public static int KidChange = 5;
        public static int AdultChange = 18;
        public static int ElderChange = 60;

        /// <summary>
        /// Numeric ids taken from the NPCLookup enum for quick comparisons with stored ids.
        /// </summary>
        public static int SIBLING_ID = (int)NPCLookup.Sibling;
        public static int MOTHERHUBBARD_ID = (int)NPCLookup.Mother_Hubbard;

        public enum GatherAbility { Normal, Baby, Frog, Injured }

        /// <summary>
        /// ForceGift takes a gift even when one was had today; ForceTask takes an item for a task
        /// and does not count as the day's gift.
        /// </summary>
        public enum ReactMode { Normal, ForceGift, ForceTask }

        public CharacterStats stats = new CharacterStats();
        public ChatSystemDaily chatSystem = new ChatSystemDaily();
        public PlayerChild child;
        public InteractableObject usingthis;
        public int CustomData;
        public bool CanGift = true;
        public bool CanSayEventLines = true;
        /// <summary>
        /// Set while the NPC is busy with a task of the player's, such as a date.
        /// </summary>
        public bool TaskRelated;
        /// <summary>
        /// Text key of the line being chatted.
        /// </summary>
        public string TextContext = "";

        public SimSaveData.GiftRequestData GiftRequestData
        {
            // Created on first read and stored back into saveData, so callers never get null and
            // later reads return the same object.
            get { return saveData.giftRequestData ?? (saveData.giftRequestData = new SimSaveData.GiftRequestData()); }
        }

        public bool HadFavourForDay
        {
            get { return saveData.HadFavourForDay; }
            set { saveData.HadFavourForDay = value; }
        }

        internal override string GetTypeName()
        {
            return "NPC";
        }

        internal bool TryGetNPCInfo(out NPCInfo info)
        {
            // Any preset index outside 0 to Count-1, such as -1, gives null and false rather than
            // an exception.
            info = NPCInfoPreset >= 0 && NPCInfoPreset < NPCInfoManager.InfoPresets.Count ? NPCInfoManager.InfoPresets[NPCInfoPreset] : null;
            return info != null;
        }

        internal AgingSetup GetAgingSetup()
        {
            CharacterInfo info = AnimComp.GetFirstCharacterInfo();
            // Null when the animation component has no character info.
            return info != null ? CharacterManager.GetAgingCharacter(info) : null;
        }

        /// <summary>
        /// Base stats come from the NPC's preset when it has one.
        /// </summary>
        internal void SetupStats()
        {
            // A fresh stats object is made each call, so earlier stat changes are dropped; without
            // a preset all base values stay at their defaults before Init runs.
            stats = new CharacterStats();
            NPCInfo info;
            if (TryGetNPCInfo(out info))
            {
                stats.BASE_INTELLIGENCE = info.BASE_INTELLIGENCE;
                stats.BASE_STRENGTH = info.BASE_STRENGTH;
                stats.BASE_STAMINA = info.BASE_STAMINA;
                stats.BASE_BARTER = info.BASE_BARTER;
                stats.BASE_CHARM = info.BASE_CHARM;
                stats.BASE_ACCURACY = info.BASE_ACCURACY;
                stats.BASE_CONSTITUTION = info.BASE_CONSTITUTION;
                stats.BASE_TOUGHNESS = info.BASE_TOUGHNESS;
                stats.BASE_SPEED = info.BASE_SPEED;
                stats.BASE_VIRILITY = info.BASE_VIRILITY;
            }
            stats.Init(this);
        }

        internal void LoadSaveData(SimSaveData data)
        {
            saveData = data;
        }

        internal void SetAsPlayerChild(PlayerChild kid)
        {
            child = kid;
            // Any personalities loaded from save are replaced by the single OwnKid entry.
            saveData.Personalities.Clear();
            saveData.Personalities.Add(SimPersonalities.OwnKid);
        }

        /// <summary>
        /// The player's children share the ancient spirit's stat bonus.
        /// </summary>
        internal int GetSpiritEffect(StatType stat)
        {
            // Other NPCs get 0, so callers can add the result unconditionally.
            return IsPlayerChild() ? GameStatePlayGame.saveData.PlayerData.GetSpiritEffect(stat) : 0;
        }

        internal int GetBarterSkill()
        {
            return CharacterStats.GetStat(this, StatType.BARTER);
        }

        internal int GetBarterStat()
        {
            return GetBarterSkill();
        }

        /// <summary>
        /// Returns the saved list itself, so a caller that casts and changes it changes the save.
        /// </summary>
        internal IEnumerable<int> GetTraits()
        {
            return saveData.PermTraits;
        }

        internal void SetActiveTraitEffect(TraitEffect effect)
        {
            saveData.CurrentBuff = effect;
        }

        /// <summary>
        /// A stat of 15 or more gives its trait, 5 or less the opposite trait.
        /// </summary>
        internal static List<ItemTrait> GetTraitsFromStats(int intelligence, int strength, int stamina, int barter, int charm, int accuracy,
            int constitution, int toughness, int speed, int virility, bool allowvirility)
        {
            List<ItemTrait> traits = new List<ItemTrait>();
            int[] values = { intelligence, strength, stamina, barter, charm, accuracy, constitution, toughness, speed, virility };
            ItemTrait[] statTraits = { ItemTrait.Intelligence, ItemTrait.Strength, ItemTrait.Stamina, ItemTrait.Barter, ItemTrait.Charm,
                ItemTrait.Accuracy, ItemTrait.Constitution, ItemTrait.Toughness, ItemTrait.Speed, ItemTrait.Virility };
            // The two arrays are parallel: index i of values belongs to statTraits[i], so their
            // order must match.
            for (int i = 0; i < values.Length; i++)
            {
                // Virility is skipped entirely when not allowed, neither its trait nor its
                // opposite.
                if (statTraits[i] == ItemTrait.Virility && !allowvirility)
                    continue;
                // Example: strength 16 adds Strength, stamina 3 adds the opposite of Stamina if
                // that opposite is ordinary and distinct, and a value of 10 adds nothing.
                if (values[i] >= 15)
                    traits.Add(statTraits[i]);
                else if (values[i] <= 5)
                {
                    ItemTrait opposite = ItemTraitManager.GetTraitOpposite(statTraits[i]);
                    if (!ItemTraitManager.IsSpecialCase(opposite) && opposite != statTraits[i])
                        traits.Add(opposite);
                }
            }
            return traits;
        }

        /// <summary>
        /// Three traits: first picked at random from the candidates, then filled from the
        /// personality traits (not stats or side effects), without repeats or opposites.
        /// </summary>
        internal static List<int> GenerateTraits(List<ItemTrait> candidates)
        {
            // Copy so the caller's candidate list is left untouched as picks are removed.
            List<ItemTrait> pool = new List<ItemTrait>(candidates);
            List<int> traits = new List<int>();
            // Each candidate is drawn at most once; one whose opposite is already chosen is
            // discarded, so a candidate list holding a trait and its opposite keeps whichever is
            // drawn first.
            while (traits.Count < 3 && pool.Count > 0)
            {
                ItemTrait trait = pool[BaseGame.randgenerator.Next(pool.Count)];
                pool.Remove(trait);
                if (!traits.Contains((int)trait) && !traits.Contains((int)ItemTraitManager.GetTraitOpposite(trait)))
                    traits.Add((int)trait);
            }
            // Random draws from every value below ItemTrait.None; the 1000-try cap stops the loop,
            // so fewer than three traits can come back when few valid traits remain.
            for (int tries = 0; traits.Count < 3 && tries < 1000; tries++)
            {
                ItemTrait trait = (ItemTrait)BaseGame.randgenerator.Next((int)ItemTrait.None);
                if (ItemTraitManager.IsStatTrait(trait) || ItemTraitManager.IsSideEffect(trait) || ItemTraitManager.IsSpecialCase(trait))
                    continue;
                if (!traits.Contains((int)trait) && !traits.Contains((int)ItemTraitManager.GetTraitOpposite(trait)))
                    traits.Add((int)trait);
            }
            return traits;
        }

        internal GatherAbility GetGatherAbility()
        {
            // Checks run in order, so a baby is Baby even when also a frog or injured.
            if (IsBaby())
                return GatherAbility.Baby;
            CharacterInfo info = AnimComp.GetFirstCharacterInfo();
            // Frog is recognised by the character info's name containing "Frog".
            if (info != null && info.Name.Contains("Frog"))
                return GatherAbility.Frog;
            return saveData.InjuredState > 0 ? GatherAbility.Injured : GatherAbility.Normal;
        }

        /// <summary>
        /// An unmarried adult who is not the player's family, not dead, and not promised to
        /// anyone in its preset.
        /// </summary>
        internal bool IsEligibleToMarry()
        {
            NPCInfo info;
            // With no preset the spouse check passes; with one, SpouseID must be -1.
            return IsAdult() && !Dead && !IsPlayerFamily() && (!TryGetNPCInfo(out info) || info.SpouseID == -1);
        }

        internal int EditorGetAssociatedRegion()
        {
            return (int)GameStateGameModeEditor.currentOverview.GetRegionForLevel(AssociatedLevel);
        }

        /// <summary>
        /// The name of the NPC's home level.
        /// </summary>
        internal string GetLevel()
        {
            // Returns "?" when the associated level has no entry in the map lookup.
            return GameStatePlayGame.Overview.MapLookup.ContainsKey(AssociatedLevel) ? GameStatePlayGame.Overview.MapLookup[AssociatedLevel].LevelName : "?";
        }

        /// <summary>
        /// Someone with a shop talks about that shop's goods.
        /// </summary>
        internal FilterForItems GetNPCItemFilter()
        {
            // Looks up the shop by the NPC's home id; no shop, or a shop type not listed, gives
            // ANY.
            Shop shop = GameStatePlayGame.saveData.GetShopForHomeID(AssociatedHome);
            if (shop == null)
                return FilterForItems.ANY;
            switch (shop.typeOfShop)
            {
                case ShopType.Blacksmith: return FilterForItems.EQUIPMENT;
                case ShopType.Apothecary: return FilterForItems.APOTH_RESULTS;
                case ShopType.Inn: return FilterForItems.COOKED;
                case ShopType.GoodsStore: return FilterForItems.FOOD;
            }
            return FilterForItems.ANY;
        }

        /// <summary>
        /// What a known fact says: the liked or hated item's name, the birthday or the age. The
        /// chat passes inChat; the text is the same either way.
        /// </summary>
        internal string GetInfo(InfoType info, bool inChat = false)

        {
            List<int> items = null;
            int index = 0;
            switch (info)
            {
                // LIKE_1 to LIKE_3 and HATE_1 to HATE_3 select index 0 to 2 of the likes or hates
                // list.
                case InfoType.LIKE_1: items = GetLikes(); index = 0; break;
                case InfoType.LIKE_2: items = GetLikes(); index = 1; break;
                case InfoType.LIKE_3: items = GetLikes(); index = 2; break;
                case InfoType.HATE_1: items = GetHates(); index = 0; break;
                case InfoType.HATE_2: items = GetHates(); index = 1; break;
                case InfoType.HATE_3: items = GetHates(); index = 2; break;
                case InfoType.BIRTHDAY:
                    // A saved date of birth wins over the preset birthdate.
                    return saveData.DOB != null ? saveData.DOB.DaySeasonString() : NPCInfoManager.GetBirthdate(NPCInfoPreset);
                case InfoType.AGE:
                    return GetCurrentAge().ToString();
                default:
                    return DisplayName;
            }
            // Example: HATE_3 with only two hates reads index 2 of a two-item list, so "?" is
            // returned; an id missing from the item lookup also gives "?".
            if (index >= items.Count || !LootManager.FullItemLookup.ContainsKey(items[index]))
                return "?";
            return LootManager.FullItemLookup[items[index]].DisplayName;
        }

        /// <summary>
        /// Items the NPC waits for from the player's tasks and scripted events. With an item,
        /// only requests for it are given, and only at its star rating unless
        /// includeAnyRatingFromItem. The optional dictionary gets the requests by task.
        /// </summary>
        internal List<ItemRequest> GetItemsWantedList(PickupableObject item = null, bool includeAnyRatingFromItem = false, Dictionary<GameTask, List<ItemRequest>> optionalDictionary = null)
        {
            List<ItemRequest> items = new List<ItemRequest>();
            // The scripted event manager fills both the list and, when given, the per-task
            // dictionary before any filtering.
            ScriptedEventManager.GetItemsWantedByCharacter(this, items, optionalDictionary);
            if (item != null)
                items.RemoveAll(request => !request.RequiresItem(item.UniqueID) || (!includeAnyRatingFromItem && item.StarRating < request.StarRating));
            return items;
        }

        internal void AddItemToDictionary(Dictionary<GameTask, List<ItemRequest>> dictionary, GameTask task, ItemRequest request)
        {
            // A null dictionary makes this a no-op, so callers can pass it through unchecked.
            if (dictionary == null)
                return;
            // The per-task list is made on the first request for that task.
            if (!dictionary.ContainsKey(task))
                dictionary.Add(task, new List<ItemRequest>());
            dictionary[task].Add(request);
        }

        internal bool WaitingForItem(int itemID)
        {
            return GetItemsWantedList().Exists(request => request.RequiresItem(itemID));
        }

        internal bool IsWaitingForItems()
        {
            return GetItemsWantedList().Count > 0;
        }

        internal string GetShortTextForItemWanted(int itemID)
        {
            // Uses the first matching request, completed or not.
            ItemRequest request = GetItemsWantedList().Find(r => r.RequiresItem(itemID));
            if (request == null || !LootManager.FullItemLookup.ContainsKey(itemID))
                return "";
            // Example: a request for 3 with one given reads the item's display name followed by "
            // 1/3".
            return LootManager.FullItemLookup[itemID].DisplayName + " " + request.Given + "/" + request.Count;
        }

        internal string GetShortTextForAwaitingGiftTask()
        {
            List<ItemRequest> requests = GetItemsWantedList();
            // Requests whose item id is not in the lookup show "?" in place of a name.
            return string.Join(", ", requests.Select(r => (LootManager.FullItemLookup.ContainsKey(r.UID) ? LootManager.FullItemLookup[r.UID].DisplayName : "?") + " " + r.Given + "/" + r.Count));
        }

        internal bool DoesGiftResolveGiftRequest(int itemID)
        {
            // A trait of None means there is no open trait request, so nothing resolves it.
            return GiftRequestData.trait != ItemTrait.None && ItemTraitManager.HasTraitFromSet(itemID, new HashSet<ItemTrait> { GiftRequestData.trait });
        }

        internal bool ReactToGift(PickupableObject gift)
        {
            bool wanted;
            // Shows the reaction and uses Normal mode, discarding the wanted flag.
            return ReactToGift(gift, out wanted, true, ReactMode.Normal);
        }

        internal bool ReactToGift(PickupableObject gift, bool showReaction)
        {
            bool wanted;
            return ReactToGift(gift, out wanted, showReaction, ReactMode.Normal);
        }

        /// <summary>
        /// Takes the gift unless one was had today (wanted items and forced gifts are always
        /// taken). A liked item makes the NPC happy, a hated one sad; a wanted item counts
        /// towards its request. Returns whether the gift was taken.
        /// </summary>
        internal bool ReactToGift(PickupableObject gift, out bool wasItemWantedOrNeutral, bool showReaction, ReactMode mode)
        {
            // Only the first request for this item that is not yet completed receives the gift.
            NPCReaction reaction = GetReactionToItem(gift.UniqueID);
            ItemRequest request = GetItemsWantedList().Find(r => r.RequiresItem(gift.UniqueID) && !r.IsCompleted());
            // Set before the daily check so the caller gets it even when the gift is refused.
            wasItemWantedOrNeutral = request != null || reaction != NPCReaction.DISLIKE;

            // Only Normal mode is limited to one gift a day; ForceGift and ForceTask skip this
            // check.
            if (mode == ReactMode.Normal && GiftReceivedForDay && request == null)
                return false;

            // The request is counted in every mode, recording which item and rating filled it.
            if (request != null)
            {
                request.Given++;
                request.GiftedItemID = gift.UniqueID;
                request.GiftedItemStarRating = gift.StarRating;
            }

            // ForceTask leaves the daily gift flag and the opinion unchanged, so a task hand-in
            // does not use up the day's gift.
            if (mode != ReactMode.ForceTask)
            {
                GiftReceivedForDay = true;
                if (reaction == NPCReaction.LIKE)
                {
                    Opinion.AddReaction(OpinionType.HAPPY);
                    saveData.AddGiftedLike(gift.UniqueID);
                }
                else if (reaction == NPCReaction.DISLIKE)
                    Opinion.AddReaction(OpinionType.SAD);
            }

            if (showReaction)
                talkComponent.AddDialogue(TextManager.GiveMeText(reaction == NPCReaction.LIKE ? "GiftLiked" : reaction == NPCReaction.DISLIKE ? "GiftHated" : "GiftNeutral", false), 2);
            return true;
        }

        /// <summary>
        /// A sale agreed by bartering makes the NPC a little happier.
        /// </summary>
        internal void HandleBarterEnd()
        {
            Opinion.AddReaction(OpinionType.HAPPY);
        }

        internal void ClearAllQueuedText()
        {
            // Both the saved queue and the live dialogue are cleared, so nothing queued survives
            // to be said later.
            saveData.simChatData.ClearAllLines();
            talkComponent.ClearDialogue();
        }

        internal void DisableRandomDialogue()
        {
            talkComponent.AllowRandomLines = false;
        }

        /// <summary>
        /// The key becomes the next thing the NPC says, ahead of anything queued.
        /// </summary>
        internal void OverrideLineToSay(string key)
        {
            saveData.simChatData.OverrideImportantLineToSay(key, SimSaveData.TextType.WholeGroup);
        }

        /// <summary>
        /// A full chat needs a sim that may converse, is not a baby and is not asleep.
        /// </summary>
        internal bool CanInitiateFullChat()
        {
            return CanConverse && CanTalk && !IsBaby() && !Sleeping;
        }

        /// <summary>
        /// Picks the line to chat: the first queued one, else the repeating one. Returns whether
        /// its whole group is said.
        /// </summary>
        internal bool SetTextAndCheckIsWholeGroup()
        {
            // A queued line takes priority; the repeat line is used only when the queue is empty,
            // and TextContext becomes "" when neither exists.
            SimSaveData.SimChatData.SimChatLine line = saveData.simChatData.lines.Count > 0 ? saveData.simChatData.lines[0] : saveData.simChatData.RepeatLine;
            TextContext = line != null ? line.TextKey : "";
            // Call this before GetGroupCount or GetInteractDialogue(int), which both read
            // TextContext.
            return line != null && line.textType == SimSaveData.TextType.WholeGroup;
        }

        internal int GetGroupCount()
        {
            // Zero when TextContext has no text group, including the empty key.
            return TextManager.AllText.ContainsKey(TextContext) ? TextManager.AllText[TextContext].Count : 0;
        }

        internal string GetInteractDialogue(int line)
        {
            // An unknown key or a line past the end of the group falls back to the parameterless
            // overload.
            if (!TextManager.AllText.ContainsKey(TextContext) || line >= TextManager.AllText[TextContext].Count)
                return GetInteractDialogue();
            return TextManager.AllText[TextContext][line];
        }

        internal void SetupSellingList(int lootTableID)
        {
            // Cleared first, so an out-of-range table id leaves the NPC with no stock.
            list.Clear();
            if (lootTableID < 0 || lootTableID >= LootManager.LootTables.Count)
                return;
            foreach (int id in LootManager.LootTables[lootTableID].GetAllItems())
                list.Add(LootManager.GetNewPickupableBasedOnID(id));
        }

        internal void SetupExtraSellingList(Shop shop)
        {
            // Appends to whatever SetupSellingList left, so it is meant to follow it.
            list.AddRange(shop.GetBuyShopContents());
        }

        /// <summary>
        /// A travelling trader restocks from its loot table and runs the trader behaviour.
        /// </summary>
        internal void ResetTrader(LootTableIDLookup lootTable)
        {
            // Stock is set before the behaviour switches, so the trader never runs with last
            // visit's list.
            SetupSellingList((int)lootTable);
            SellingStuff = true;
            SetCurrentScriptedBehaviour(ScriptedBehaviours.ScriptedTrader);
        }

        /// <summary>
        /// The NPC goes to the level its top order is for.
        /// </summary>
        internal void UpdateLevelBasedOnOrders()
        {
            // A negative level means the order has no level, and the NPC stays where it is.
            int level = BrainOrders.GetLevelAssociatedWithOrder();
            if (level >= 0 && level != CurrentLevel)
                SimManager.SetSimToLevel(this, (LevelLookup)level);
        }

        /// <summary>
        /// Debug text of how the NPC takes an item: its reaction and whether it is wanted.
        /// </summary>
        internal void DrawItemGiftDebug(BaseGame game, int itemID, int rating, int y)
        {
            // Draws at x 10 and the given y in white, for example "name: LIKE wanted rating 3".
            game.DrawString(Name + ": " + GetReactionToItem(itemID) + (WaitingForItem(itemID) ? " wanted" : "") + " rating " + rating, new Vector2(10, y), Color.White);
        }

        /// <summary>
        /// Beds are one per sim; other markers can be shared.
        /// </summary>
        internal static bool RequiresExclusiveMarkerOfType(MarkerType type)
        {
            // Only sleeping markers need a marker of their own.
            return type == MarkerType.SLEEPING;
        }


        public override string ToString() 
        {
            return "N Name:" + Name + "|" + CommonInternalSavedInfo();
        }

        private void Setup() 
        {
            // Defaults shared by all constructors and applied before Init.
            IsRideable = false;
            FavouredFoodType = PickupType.MADE_FOOD;
            CanFloat = false;
        }

        public override void Update() 
        {         
            // Runs after the base update so the hook box follows the position moved this frame.
            base.Update();
            // Example: location (100, 200) gives a hook box at (115, 210) with size 15 by 15.
            HookableAbsolutePosition.X = moveComp.Location.X + HookableRelativePosition.X;
            HookableAbsolutePosition.Y = moveComp.Location.Y + HookableRelativePosition.Y;
            HookableAbsolutePosition.Width = HookableRelativePosition.Width;
            HookableAbsolutePosition.Height = HookableRelativePosition.Height;
        }

        public override void DrawDebug(BaseGame game)
        {
            base.DrawDebug(game);
            // Pink outline of the hook box on top of the base debug drawing.
            game.DrawColoredRectangle(HookableAbsolutePosition, Color.Pink);
        }

        protected internal override void UpdateScript() 

        {     
            // Any Script other than "ScriptedTrader" runs the intro script.
            if (this.Script == "ScriptedTrader") 
            {
                UpdateTraderScript();
            }       
            else {
                UpdateFatherScript();
            }
        }

        protected override void OnHitDialogue() 
        {
            if (this.Script == "ScriptedTrader") {
                // Trader and intro characters answer being hit with different fixed lines.
                talkComponent.AddDialogue("Ow", 2);
            }
            else
            {
                talkComponent.AddDialogue("Son, what are you doing?!", 2);
            }
        }

        internal override List<PickupableObject> GetSellingList()
        {
            // The live list, not a copy.
            return list;
        }

        public static void ResetNPCStates() 
        {
            // Clears the flags shared by all instances; instance fields such as scriptState are
            // left as they are.
            BoughtBucket = false;
            FinishedFatherIntro = false;
        }

        private void UpdateTraderScript() 
        {
            // Built once per instance: an item goes in when its "TraderHint" text key gives
            // non-empty text.
            if (queryInfo == null) {
                queryInfo = new HashSet<string>();
                for (int i = 0; i < LootManager.FullItemList.Count; i++) {
                    if (TextManager.GiveMeText("TraderHint" + LootManager.FullItemList[i].Name, false) != "")
                    {
                        queryInfo.Add(LootManager.FullItemList[i].Name);
                    }
                }              
            }

            // Outside the trading hours the trader is moved off-map to (-10, -10); the X check
            // makes the move and sign update happen only once per absence.
            if (GameStatePlayGame.TimeOfDay < TRADER_APPEAR_TIME || GameStatePlayGame.TimeOfDay >= TRADER_DISAPPEAR_TIME) {
                if (moveComp.Location.X != -10)
                {
                    moveComp.SetPosition(-10, -10, false);
                    InteractableObject sign = GameStatePlayGame.currentMap.FindGameObject("IO_Trader_Sign") as InteractableObject;
                    if (sign != null)
                    {
                        // The sign takes the trader's start position while the trader is away.
                        sign.UpdateLocation(StartPosition);
                    }
                }
            }else
            {
                //this means the trader just appeared
                if (moveComp.Location.X != StartPosition.X)
                {
                    // An X different from the start means the trader was away, so it is placed
                    // back, the sign is moved aside and the stock is rebuilt.
                    moveComp.SetPosition(StartPosition.X, StartPosition.Y, false);
                    InteractableObject sign = GameStatePlayGame.currentMap.FindGameObject("IO_Trader_Sign") as InteractableObject;
                    if (sign != null)
                    {
                        sign.UpdateLocation(new Point(10, 10));
                    }
                    list.Clear();
                    CreateLootList();
                } else
                {
                    //this means the trader has already appeared
                    if (!BoughtBucket)
                    {
                        // Once no Bucket is in the stock it counts as bought; because the flag is
                        // static, every later restock leaves the bucket out.
                        if (!list.Exists(x => x.Name == "Bucket"))
                        {
                            BoughtBucket = true;
                        }
                    }
                }
            }
            
            // State 0 runs after the appearance check above, so on the first update the list has
            // already been filled once there. It is cleared before being filled again here.
            if (scriptState == 0)
            {
                // Starting the script forgets any earlier purchase, then fixes the trader in
                // place: no hit reactions, following, random lines or opinion changes, and an idle
                // order on top.
                BoughtBucket = false;
                list.Clear();
                CreateLootList();
                this.CanHitReact = false;
                this.CanFollow = false;
                this.talkComponent.AllowRandomLines = false;
                this.Opinion.OpinionCanChange = false;
                this.SellingStuff = true;
                this.BrainOrders.PushToTop<SimOrder_Idle>(null);
                this.scriptState = 1;
            }
            else if (scriptState == 1)
            {
                // Step 1 waits for the player within 350; step 2 has nothing further to do here.
                if (IsPlayerVisible(350))
                {
                    scriptState = 2;
                    if (BoughtBucket == false) {
                        talkComponent.AddDialogue("Get yer buckets here!", 5);
                    }
                }
            }
        }

        /// <summary>
        /// Appends without clearing, so callers clear the list first; the bucket is offered only
        /// while not yet bought.
        /// </summary>
        internal void CreateLootList() {
            if (BoughtBucket == false) {
                list.Add(LootManager.GetNewPickupableBasedOnName("Bucket"));
            }
            list.Add(LootManager.GetNewPickupableBasedOnName("Lute"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Wheat Seed [pack of 4]"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Carrot Seed [pack of 4]"));
            list.Add(LootManager.GetNewPickupableBasedOnName("Cabbage Seed [pack of 4]"));
        }

        private void UpdateFatherScript() 
        {
            if (queryInfo == null)
            {
                // Same lazy build as the trader, using the "FatherHint" text keys.
                queryInfo = new HashSet<string>();
                for (int i = 0; i < LootManager.FullItemList.Count; i++)
                {
                    if (TextManager.GiveMeText("FatherHint" + LootManager.FullItemList[i].Name, false) != "")
                    {
                        queryInfo.Add(LootManager.FullItemList[i].Name);
                    }
                }
            }
            if (scriptState == 0)
            {
                // The daily query allowance starts at 3 here and is restored by NewDay.
                this.QueriesForDay = 3;
                // Outside demo mode, or once the intro is done, the script hands over to normal
                // behaviour at a fixed home position.
                if (GameStatePlayGame.DemoMode == false || FinishedFatherIntro)
                {
                    this.Script = "None";
                    this.Home.Position = new Point(5150, 1630);
                }
                else {
                    this.talkComponent.AllowRandomLines = false;
                    this.CanHitReact = false;
                    this.Opinion.OpinionCanChange = false;
                    this.BrainOrders.PushToTop<SimOrder_Idle>(null);
                    this.scriptState = 1;
                }
            }
            else if (scriptState == 1)  //Father just popped up in the world
            {
                // Needs the player both moving this frame and within 200, so a player standing
                // still nearby does not start it.
                if (GameStatePlayGame.player.MovementComp.MovedThisFrame && IsPlayerVisible(200))
                {  
                    //This means that the player got close enough to make the NPC say something
                    this.Sleeping = false;
                    this.scriptState = 2;
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherOnApproach"), 7);
                }
            }
            else if (scriptState == 2) 
            {
                //This means that father has said his first line and waits for player to read it
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 15) 
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherWaitNoTalk"), 7);
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                }
            }
            else if (scriptState == 3) 
            {              
                //Player pressed the task button and he saw it. Now father will talk about other stuff
                if (FirstWaitingLinePlayed == false && BaseGame.gametime.TotalGameTime.TotalSeconds - WaitedForTaskReadingStart > 10)
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherWaitNotReadTasks"), 7);
                    FirstWaitingLinePlayed = true;
                }
                // Proceeds once the player has stopped highlighting tasks and is back in free
                // movement.
                if (GameStatePlayGame.player.HighlightTasks == false && GameStatePlayGame.player.playerMode == PlayerMode.FreeMove) 
                {
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherPickupFishingRod"), 7);
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    //Add a fishing rod pickupable
                    SimplePickupableObject pickup = new SimplePickupableObject(LootManager.GetIDFromName("Fishing Rod"));
                    pickup.Init();
                    // Placed 32 pixels right of the NPC with its bottom edge level with the NPC's
                    // bottom.
                    pickup.Location.Location = new Point(moveComp.Location.Right + 32, moveComp.Location.Bottom - pickup.Location.Height);
                    GameStatePlayGame.currentMap.AddDynamicGameObject(pickup);
                    this.scriptState = 4;
                }
            }else if (scriptState == 4) {
                // Nags every 10 seconds until the rod is in the player's button slots.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 10) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherPickupFishingRodWait"), 6);
                }
                //Check if player picked up fishing rod
                if (GameStatePlayGame.player.buttonSlots.HasItem("Fishing Rod")) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherGoFish"), 13);
                    this.scriptState = 5;
                }
            }
            else if (scriptState == 5)
            {
                // Nags every 30 seconds until the player is within 200 holding a fish.
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 30) {
                    this.StartTalkingTime = BaseGame.gametime.TotalGameTime.TotalSeconds;
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherGoFishWait"), 6);
                }
                //Check if player came back with a fish in his hands
                if (IsPlayerVisible(200) && GameStatePlayGame.player.IsHolding("Fish")) {                   
                    this.scriptState = 6;
                }
            }
            else if (scriptState == 6)
            {
                //Wait 1 second and remove blockage from trader
                if (BaseGame.gametime.TotalGameTime.TotalSeconds - StartTalkingTime > 1) {
                    GameStatePlayGame.ToggleBlockage(false);
                    // Override replaces whatever was being said so the fish line comes first, with
                    // the money line queued behind it.
                    this.talkComponent.OverrideDialogue(TextManager.GiveMeText("FatherGotFish"), 7);
                    this.talkComponent.AddDialogue(TextManager.GiveMeText("FatherMoneyForBucket"), 7);
                    this.scriptState = 7;
                }               
            }
            else if (scriptState == 7) 
            {
                // Waits until at most one line is left in the queue, which lets the fish line
                // finish before the reward.
                if (this.talkComponent.QueueCount <= 1) 
                {
                    // Gives 2 brass, then ends the intro for good through the static flag, so a
                    // later step 0 goes straight to normal behaviour.
                    GameStatePlayGame.player.ChangeBrass(2);
                    //If the whole dialogue went well, go into normal script stuff    
                    this.talkComponent.AllowRandomLines = true;
                    this.Script = "None";
                    this.Home.Position = new Point(5150, 1630);
                    FinishedFatherIntro = true;
                    Personality.lastToiletHour = GameStatePlayGame.TimeOfDay;
                }
            }
        }

        protected override void Init(int x, int y, CharacterInfo inAnimInfo)
        {
            // The base sets up the components first; the walk sounds and sizes below rely on them.
            base.Init(x, y, inAnimInfo);

            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.LEFT_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.RIGHT_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.UP_WALK);
            AddAudioKeyframesForWalk(inAnimInfo, AnimationState.DOWN_WALK);

            // Name is set here, after base Init, which is what IsType compares with.
            this.moveComp.ChangeSize(64, 64, 32, 32);
            this.ShadowSize = new Point(40, 64);
            // Centres the shadow horizontally: with a location 64 wide, X is 32 - 20 = 12.
            ShadowOffset = new Point(moveComp.Location.Width / 2 - ShadowSize.X / 2, 5);
            this.Name = "NPC";
            this.SummaryInfo = "Ambivalent";
        }

        private void AddAudioKeyframesForWalk(CharacterInfo inAnimInfo, AnimationState animState) {
            // Animations the character lacks are skipped; each walk cycle that exists plays a
            // footstep at keyframes 2 and 5 of the passed character info.
            if (inAnimInfo.animationStates.ContainsKey(animState))
            {
                inAnimInfo.animationStates[animState].AddKeyframe(2, "Footstep");
                inAnimInfo.animationStates[animState].AddKeyframe(5, "Footstep");
            }
        }

        protected override string GetContextID() 
        {
            // Any pending dialogue is cleared before the key is chosen.
            this.talkComponent.ClearDialogue();

            if (this.Script == "ScriptedTrader") {
                // The trader only knows two keys, chosen by the shared bought flag.
                if (BoughtBucket)
                {
                    //This means that you bought the bucket from the trader
                    return "TraderAfterBucketBought";
                }
                else
                {
                    return "TraderBucketNotBought";
                }
            }
            else 
            {
                //This means he's ill
                if (Ill) {
                    // Each chat while ill adds the ill task again.
                    GameStatePlayGame.player.AddFatherIllTask();
                    return "FatherIll";
                }
                if (this.talkComponent.AllowRandomLines && GameStatePlayGame.player.ptm.GameTasks.Count > 0)
                {
                    // The reward is mentioned once per instance, on the first chat after random
                    // lines are back and tasks exist.
                    if (MentionedReward == false) 
                    {
                        MentionedReward = true;
                        return "TaskRewardMention";
                    }

                    // Next(5) < 2 gives a 2 in 5 chance of the general key; with no uncompleted
                    // task it is always the general key.
                    if (BaseGame.randgenerator.Next(5) < 2 || GameStatePlayGame.player.ptm.GetRandomUncompletedTask() == -1)
                    {
                        return "FatherGeneral";
                    }
                    else 
                    {
                        // Uses the first task's type number, for example type 3 gives
                        // "FatherTask3".
                        return "FatherTask" + (int)GameStatePlayGame.player.ptm.GameTasks[0].taskType;
                    }
                }
                else 
                {
                    // Chatting at step 2 is the only thing that moves the intro to step 3,
                    // starting the 10-second reading timer.
                    if (scriptState == 2)
                    {
                        this.scriptState = 3;
                        this.WaitedForTaskReadingStart = BaseGame.gametime.TotalGameTime.TotalSeconds;
                        return "FatherNotEatenIntro";
                    }
                    else if (scriptState == 3) 
                    {
                        return "FatherNotEatenIntro";
                    }
                    else if (scriptState == 4)
                    {
                        return "FatherPickupFishingRod";
                    }
                    else if (scriptState == 5) //going to get fish
                    {
                        return "FatherGoFish";
                    }
                    else 
                    {
                        return "FatherGeneral";
                    }
                }
            }
        }

        protected override void ReactToTrait(ItemTraitType trait) {
            // Base handling first, then an ill NPC remarks on whether the trait healed it.
            base.ReactToTrait(trait);
            //Father is ill still and didn't get the medicine
            if (this.Ill && trait != ItemTraitType.HEALING)
            {
                talkComponent.AddDialogue(TextManager.GiveMeText("FatherIllNoHeal"), 2);
            }
            else if (this.Ill && trait == ItemTraitType.HEALING)
            {
                talkComponent.AddDialogue(TextManager.GiveMeText("FatherHealed"), 2);
            }
        }

        public int QueriesForDay { get; private set; }

        internal override void QueryItem(string name) {
            // Only a name's first query is charged: a trader query costs 1 brass, any other uses
            // one of the day's queries.
            if (this.queriedItems.Contains(name) == false) {
                this.queriedItems.Add(name);   
                if (this.Script == "ScriptedTrader")
                {
                    GameStatePlayGame.player.ChangeBrass(-1);
                }
                else {
                    QueriesForDay--;
                }
            }
        }

        internal void PulledWigOff() {
            talkComponent.AddDialogue("Hey! My hair!", 2);
        }

        internal void NewDay() {
            // Only non-trader NPCs get their 3 daily queries back; trader queries cost brass
            // instead.
            if (this.Script != "ScriptedTrader")
            {
                QueriesForDay = 3;
            }
        }

        internal override bool CanShowHint(string name) {
            // True only for names already queried on this NPC.
            return queriedItems.Contains(name);
        }

        internal override bool CanQuery(string name)
        {
            // A name must have hint text and not be queried yet; then a trader needs the player to
            // hold brass and any other NPC needs a query left.
            if (queriedItems.Contains(name) == false && queryInfo.Contains(name))
            {
                if (this.Script == "ScriptedTrader" && GameStatePlayGame.player.BrassCount > 0)
                {
                    return true;
                }
                if (this.Script != "ScriptedTrader" && QueriesForDay > 0) {
                    return true;
                }
            }
            return false;
        }

        internal override bool HasQueryInfo(string name) {
            // Reads queryInfo, so the script must have run once to fill it.
            return queryInfo.Contains(name);
        }

        internal override string GetSuitableDialogue() 
        {
            // A hint for the item in the player's hands wins over every state line, except at the
            // trader.
            if (this.Script != "ScriptedTrader" && GameStatePlayGame.player.ActionComponent.objInHands != null)
            {
                string text = TextManager.GiveMeText("FatherHint" + GameStatePlayGame.player.ActionComponent.objInHands.Name, false);
                if (text != "") 
                {
                    return text;
                }
            }

            // State lines are checked in order, so a sleeping NPC that is also ill says the
            // sleeping line.
            if (Sleeping)
            {
                return "ZzzzZzzz";
            }
            if (Ill)
            {
                return "(Cough)";
            }
            if (Working)
            {
                return "Workin";
            }
            if (Eating)
            {
                return "Eatin";
            }
            // While pooping the toilet noise comes one time in three; otherwise the checks go on.
            if (Pooping && BaseGame.randgenerator.Next(3) == 1)
            {
                return TextManager.GiveMeText("ToiletNoise");
            }
            if (GameStatePlayGame.player.IsRiding())
            {
                return TextManager.GiveMeText("NPCRidingPigReaction");
            }

            // Fallback when no other state applies.
            return "<Whistles>";
        }
    }
}
