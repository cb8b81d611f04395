/*
 * Defines a delivery task in which a sim asks for cooked food, matched either by one specific item
 * ID or by a request category such as fish, pie, fruit and vegetables, or an item trait. The
 * player hands food over through OnGiftRecievedFromUI, and HandleGift accepts it when the item
 * passes IsCorrectTypeOfFood and its star rating reaches MinimumRating. Display text comes from
 * random lines in TextManager groups. Each line is chosen once and cached in NoticeID or TextID so
 * the wording stays the same across calls, then filled with the giver's name, an item name and an
 * optional time window.
 */
using MonoProtoFramework;

namespace TopDownEditor;

public class NoticeboardCookingTask : NoticeboardTask
{
    public int MinimumRating;
    public int HourRange;
    public CookingRequestType cookingRequestType;
    public ItemTrait? ItemTrait;
    public int SpecificID = -1;
    public int ExpectedHour = -1;

    public NoticeboardCookingTask() 
    { 
        SuppressTaskUpdate = true;
    }

    public NoticeboardCookingTask(int triggerUID) : base(triggerUID) 
    {
        // Next(5) gives 0 to 4, so a new task gets one of the request types with those underlying
        // values.
        cookingRequestType = (CookingRequestType)BaseGame.randgenerator.Next(5);
        SuppressTaskUpdate = true;
    }

    internal override string InternalGetStoryTaskText(string text)
    {
        return InternalGetFavourText(text);
    }

    protected override string InternalGetFavourText(string text)
    {
        // Placeholders are filled only for a positive SpecificID; otherwise the text is returned
        // unchanged.
        if(SpecificID > 0)
        {
            string itemName = LootManager.FullItemLookup[SpecificID].Name;
            string itemTag = StringCache.GetItemTag(SpecificID);
            text = text.Replace("{ITEMNAME}", itemName).Replace("{ITEMTAG}", itemTag);
        }

        return text;
    }

    /// <summary>
    /// Implementing class should match the enum type it overrides
    /// </summary>
    internal override TriggerTaskType GetTaskType()
    {
        return TriggerTaskType.Cook_Wanted;
    }

    internal override bool RequiresItemDelivery()
    {
        return true;
    }

    /// <summary>
    /// Called when the task is completed and the noticeboard player gets their reward. Usually used for logging
    /// </summary>
    internal override void LogTaskComplete()
    {
        GameStatePlayGame.log.AddEntry(LogEntryType.COOKING_COMPLETE, TaskGiverID, (int)cookingRequestType, MinimumRating);
    }

    protected override string InternalGetNoticeboardText()
    {
        string key = null;
        if(cookingRequestType == CookingRequestType.CONTAINS_FISH)
        {
            key = "COOKING_HEADER_FISH";
        }
        else
        {
            key = "COOKING_HEADER";
        }

        // The random line index is kept in NoticeID so later calls return the same header.
        if (NoticeID == -1)
        {
            NoticeID = BaseGame.randgenerator.Next(TextManager.GetGroupCount(key));
        }

        return TextManager.GiveMeSpecificTextFromGroup(key, NoticeID);
    }

    protected override string InternalGetPinnedTaskText()
    {
        return InternalGetDisplayDescription();
    }

    protected override string InternalGetDisplayDescription()
    {
        string key = "";
        switch(cookingRequestType)
        {
            case CookingRequestType.CONTAINS_FRUIT_VEG:
                key = "COOKING_TASK_VEGFRUIT";
                break;
            case CookingRequestType.CONTAINS_FISH:
                key = "COOKING_TASK_FISH";
                break;
            case CookingRequestType.CONTAINS_TURNIP:
                key = "COOKING_TASK_TURNIP";
                break;
            case CookingRequestType.PIE:
                key = "COOKING_TASK_PIE";
                break;
            case CookingRequestType.SPECIFIC_ITEM:
                if(SpecificID != -1)
                    key = "COOKING_TASK_SPECIFIC_ITEM";
                else
                    key = "COOKING_TASK_ANY";
                break;
            default:
                key = "COOKING_TASK_ANY";
                break;
        }

        // Tasks with no expected hour read from a separate group, e.g. "COOKING_TASK_FISH_NOHOUR",
        // and its lines may use only {0}, since only the name is passed below.
        if (ExpectedHour == -1)
        {
            key += "_NOHOUR";
        }

        if (TextID == -1)
        {
            TextID = BaseGame.randgenerator.Next(TextManager.GetGroupCount(key));
        }

        // This check runs after TextID is picked, so an unknown giver still fixes the text index
        // but gets a placeholder message.
        if(!SimManager.PermanentSimLookup.ContainsKey(TaskGiverID))
        {
            return "Task Giver ID not found";
        }

        string text = TextManager.GiveMeSpecificTextFromGroup(key, TextID);

        if(cookingRequestType == CookingRequestType.SPECIFIC_ITEM && SpecificID != -1)
        {
            text = text.Replace("{item}", LootManager.FullItemLookup[SpecificID].Name);
        }

        // {0} is the giver's name and, with an hour, {1} and {2} bound the window; e.g.
        // ExpectedHour 14 and HourRange 3 pass the times for hours 14 and 17.
        return ExpectedHour == -1 ? 
            string.Format(text, SimManager.PermanentSimLookup[TaskGiverID].Name) : 
            string.Format(text, SimManager.PermanentSimLookup[TaskGiverID].Name, StringCache.GetTime(ExpectedHour), StringCache.GetTime(ExpectedHour + HourRange));
    }

    internal override void Update()
    {
    }

    public override bool OnGiftRecievedFromUI(ItemLookup itemType, int starRating, int quantity)
    {
        return HandleGift(itemType, starRating, quantity);
    }

    public bool HandleGift(ItemLookup itemType, int starRating, int quantity)
    {
        if (IsCorrectTypeOfFood((int)itemType))
        {
            // A MinimumRating of 0 accepts any rating; otherwise the star rating must be at least
            // that value. Returning false leaves the task open.
            if (MinimumRating == 0 || starRating >= MinimumRating)
            {
                HandleGiftComplete(itemType, starRating);
                return true;
            }
        }
        return false;
    }

    internal override bool RequiresItem(int itemID)
    {
        return IsCorrectTypeOfFood(itemID);
    }

    private bool IsCorrectTypeOfFood(int itemID)
    {
        // A set SpecificID overrides the request type, so only that exact item counts.
        if (SpecificID != -1)
        {
            return itemID == SpecificID;
        }

        return IsCorrectTypeOfFood(itemID, cookingRequestType, null, null, ItemTrait);
    }

    /// <summary>
    /// When item is null, the cases that need the object look it up from itemID, and an ID missing
    /// from LootManager.FullItemLookup gives false. Because specificItemID is nullable and an int
    /// never equals null, SPECIFIC_ITEM returns false when no ID is passed, which is what the
    /// instance overload does.
    /// </summary>
    public static bool IsCorrectTypeOfFood(int itemID, CookingRequestType cookingRequestType, PickupableObject item, int? specificItemID = null, TopDownEditor.ItemTrait? itemTrait = null)
    {
        switch (cookingRequestType)
        {
            case CookingRequestType.CONTAINS_FRUIT_VEG:
                return RecipeManager.DoesRecipeContain(itemID, FilterForItems.FRUITNVEG);
            case CookingRequestType.CONTAINS_FISH:
                return RecipeManager.DoesRecipeContain(itemID, PickupType.FISH);
            case CookingRequestType.CONTAINS_TURNIP:
                return RecipeManager.DoesRecipeContain(itemID, 116);
            case CookingRequestType.PIE:
                if (item == null)
                {
                    if(LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject foundItem))
                    {
                        return foundItem.typeOfPickup == PickupType.MADE_PIES;
                    }
                    return false;
                }
                return item.typeOfPickup == PickupType.MADE_PIES;
            case CookingRequestType.SPECIFIC_ITEM:
                return itemID == specificItemID;
            case CookingRequestType.FISH:
                if (item == null)
                {
                    if (LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject foundItem))
                    {
                        return foundItem.typeOfPickup == PickupType.FISH;
                    }
                    return false;
                }

                return item.typeOfPickup == PickupType.FISH;
            // Needs both a requested trait and trait info for the item's UniqueID; a missing
            // trait, item or trait info gives false.
            case CookingRequestType.HAS_TRAIT:
                if (itemTrait == null)
                {
                    return false;
                }

                if (item == null)
                {
                    if (LootManager.FullItemLookup.TryGetValue(itemID, out PickupableObject foundItem))
                    {
                        item = foundItem;
                    }
                    else
                    {
                        return false;
                    }
                }

                var itemTraitInfo = ItemTraitManager.GetTraitInfoForItem(item.UniqueID);
                if(itemTraitInfo == null)
                {
                    return false;
                }

                return itemTraitInfo.itemTraits.Contains((ItemTrait)itemTrait);

            // Any other request type accepts any known item that passes the COOKED inventory
            // filter.
            default:
                if (LootManager.FullItemLookup.ContainsKey(itemID))
                {
                    return Component_Inventory.MatchesFilter(LootManager.FullItemLookup[itemID], FilterForItems.COOKED);
                }
                return false;
        }
    }

    /// <summary>
    /// Places the task on the giver's current level, or on -1 when the giver isn't in
    /// PermanentSimLookup.
    /// </summary>
    internal override int GetMapID()
    {
        if (SimManager.PermanentSimLookup.ContainsKey(TaskGiverID))
        {
            return SimManager.PermanentSimLookup[TaskGiverID].CurrentLevel;
        }

        return -1;
    }
}
