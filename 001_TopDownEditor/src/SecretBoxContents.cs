/*
 * Models one entry of a secret box: brass, a stack of items, a tool level-up or a recipe drawn
 * from a loot table. It round-trips through a comma-separated save line, can be shown as text and
 * is handed to the player by AcquireContents. ToString changes state: it may pick a loot-table
 * recipe and switch boxContentType. The cached LoottableRecipeID it leaves behind is what
 * AcquireContents later grants, so the text shown and the reward given match.
 */
using MonoProtoFramework;
using System;

namespace TopDownEditor
{
  public class SecretBoxContents
  {
    public int UID;
    public int itemID;
    public int starrating = 1;
    public int count = 1;
    public BoxContentType boxContentType = BoxContentType.ITEMS;

    /// <summary>
    /// -1 means no recipe has been chosen yet or none was found. Once it holds another value,
    /// ChooseLootTableRecipe keeps it, so repeated calls return the same recipe.
    /// </summary>
    private int LoottableRecipeID = -1;
    /// <summary>
    /// Set only when ToString promotes an ITEMS entry, which lets GetSaveString write the entry
    /// back as ITEMS.
    /// </summary>
    private bool recipeSwappedIn;

    public SecretBoxContents()
    {

    }

    /// <summary>
    /// Expects at least five fields, in the order GetSaveString writes them: UID, itemID, star
    /// rating, count, then the content type as its integer value.
    /// </summary>
    public SecretBoxContents(string[] split)
    {
      UID = UtilityFunctions.ParseInt(split[0]);
      itemID = UtilityFunctions.ParseInt(split[1]);
      starrating = UtilityFunctions.ParseInt(split[2]);
      count = UtilityFunctions.ParseInt(split[3]);
      boxContentType = (BoxContentType)UtilityFunctions.ParseInt(split[4]);
    }

    internal string GetSaveString()
    {
      // A box that ToString turned from ITEMS into a loot-table recipe is saved as its item.
      if (recipeSwappedIn && boxContentType == BoxContentType.LOOTTABLERECIPE)
        return String.Format("{0},{1},{2},{3},{4}", UID, itemID, starrating, count, ((int)BoxContentType.ITEMS));
      return String.Format("{0},{1},{2},{3},{4}", UID, itemID, starrating, count, ((int)boxContentType));
    }

    /// <summary>
    /// An ITEMS entry whose item is a recipe the player already owns searches table 56 for a recipe
    /// not yet owned; if one is found, the entry becomes LOOTTABLERECIPE. A LOOTTABLERECIPE entry
    /// whose table (itemID) yields nothing becomes BRASS with count 500 + Next(100) * 20, so 500 to
    /// 2480 in steps of 20; for example, 500 + 37 * 20 = 1020.
    /// </summary>
    public override string ToString()
    {
      if (boxContentType == BoxContentType.ITEMS)
      {
        if (LootManager.FullItemLookup[itemID].typeOfPickup == PickupType.RECIPE && LootManager.FullItemLookup[itemID].IsInInventory())
        {
          ChooseLootTableRecipe(56);
          if (LoottableRecipeID != -1)
          {
            boxContentType = BoxContentType.LOOTTABLERECIPE;
            recipeSwappedIn = true;
          }
        }
      }
      else if (boxContentType == BoxContentType.LOOTTABLERECIPE)
      {
        ChooseLootTableRecipe(itemID);
        if (LoottableRecipeID == -1)
        {
          boxContentType = BoxContentType.BRASS;
          count = 500 + BaseGame.randgenerator.Next(100) * 20;
        }
      }

      switch (boxContentType)
      {
        case BoxContentType.BRASS:
          return String.Format("{0} brass", count);
        case BoxContentType.ITEMS:
          return String.Format("{0} {1} of {2} star rating", count, LootManager.FullItemLookup[itemID].Name, starrating);
        case BoxContentType.TOOLXP:
          return "One level up for any tools of type " + GetToolType();
        case BoxContentType.LOOTTABLERECIPE:
          return "The recipe for " + LootManager.FullItemLookup[LoottableRecipeID].Name;
        default:
          return "This type doesn't exist";
      }
    }

    /// <summary>
    /// Skips the search when a recipe is already cached, when tableID is -1, or when tableID is not
    /// below LootTables.Count.
    /// </summary>
    private void ChooseLootTableRecipe(int tableID)
    {
      if (LoottableRecipeID == -1 && LootManager.LootTables.Count > tableID && tableID != -1)
        LoottableRecipeID = LootManager.LootTables[tableID].FindItemNotInInventory(FilterForItems.ANY);
    }

    public int GetLootTableRecipe()
    {
      ChooseLootTableRecipe(itemID);
      return LoottableRecipeID;
    }

    /// <summary>
    /// Uses the same itemID mapping as the TOOLXP branch of AcquireContents; any other value shows
    /// as Unknown.
    /// </summary>
    private string GetToolType()
    {
      switch (itemID)
      {
        case 1:
          return "Pickaxe";
        case 2:
          return "Slingshot";
        case 3:
          return "Sickle";
        case 4:
          return "Shovel";
      }

      return "Unknown";
    }

    internal void AcquireContents()
    {
      switch (boxContentType)
      {
        case BoxContentType.BRASS:
          GameStatePlayGame.player.ChangeBrass(count);
          break;
        case BoxContentType.ITEMS:
          for (int i = 0; i < count; ++i)
            GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(this.itemID, starrating));
          break;
        // itemID picks the tool type; values other than 1 to 4 grant nothing.
        case BoxContentType.TOOLXP:
          switch (itemID)
          {
            case 1: //PICKAXE
              GameStatePlayGame.player.buttonSlots.LevelUpToolsOfType(ToolLevellingType.Pickaxe);
              break;
            case 2: //SLINGSHOT
              GameStatePlayGame.player.buttonSlots.LevelUpToolsOfType(ToolLevellingType.Slingshot);
              break;
            case 3: //SICKLE
              GameStatePlayGame.player.buttonSlots.LevelUpToolsOfType(ToolLevellingType.Sickle);
              break;
            case 4: //SPADE
              GameStatePlayGame.player.buttonSlots.LevelUpToolsOfType(ToolLevellingType.Spade);
              break;
          }
          break;
        case BoxContentType.LOOTTABLERECIPE:
          // For an entry that ToString promoted, this returns the recipe already cached from table
          // 56, not one from table itemID.
          int lootrecipeid = GetLootTableRecipe();
          if (lootrecipeid != -1)
            GameStatePlayGame.player.StoreObject(LootManager.GetNewPickupableBasedOnID(lootrecipeid, starrating));
          break;
      }
    }
  }
}
