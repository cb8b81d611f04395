/*
 * Adapts several kinds of game data to rows of the editor's table by subclassing RowValue: secret
 * box contents, a list of stat sliders, one level of a shop's reputation upgrades, and an insect
 * entry. The table calls Draw or DrawCentered once per cell with a ColumnType, and each subclass
 * picks what to show for that column. Edits come back through the other overrides. AdjustValue
 * steps a number by an amount and clamps it, RightClickValue toggles or resets a value, and
 * LeftClickValue may return a picker mode. Enum-valued cells use three calls: GetEnumToSet names
 * the enum type, GetEnumValue reports the current value as an int, and SetValue casts the chosen
 * int back into the field.
 */
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// A table row for one secret box preset, with columns for content type, item, star rating and
    /// amount.
    /// </summary>
    class SecretBoxValue : RowValue
    {
        /// <summary>
        /// The preset's UID, saved at construction and used as the key into the checklist's
        /// box-to-home map.
        /// </summary>
        int presetID;
        /// <summary>
        /// The preset whose fields Draw shows and whose fields the edit overrides write to.
        /// </summary>
        SecretBoxContents contents;
        /// <summary>
        /// The row is named after the home the checklist assigns to this box, found through
        /// HomeLookup. A preset with no assigned home gets a placeholder name instead; for example,
        /// UID 42 with no entry becomes "Unused 42".
        /// </summary>
        public SecretBoxValue(SecretBoxContents preset) : base()
        {
            presetID = preset.UID;
            contents = preset;
            if (GameStateGameModeEditor.currentOverview.eAItemChecklist.SecretBoxHomeIDs.ContainsKey(presetID))
                Name = GameStateGameModeEditor.currentOverview.HomeLookup[GameStateGameModeEditor.currentOverview.eAItemChecklist.SecretBoxHomeIDs[presetID]].Name;
            else
                Name = "Unused " + presetID;
        }
        /// <summary>
        /// Each column shows one field of the contents as centred two-line text. Columns not
        /// handled here draw nothing.
        /// </summary>
        internal override void Draw(MonoProtoFramework.BaseGame game, Microsoft.Xna.Framework.Vector2 position, ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.BoxContent:
                    (game).DrawStyledString(contents.boxContentType.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
                    break;
                case ColumnType.ItemID:
                    // Only item and loot-recipe boxes carry a meaningful item ID, so other content
                    // types get an empty string and the cell stays blank.
                    if (contents.boxContentType == BoxContentType.ITEMS || contents.boxContentType == BoxContentType.LOOTTABLERECIPE)
                        DrawItemInfo(game, position, LootManager.GetMasterItemEntryFromUID(contents.itemID));
                    else
                        (game).DrawStyledString("", position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
                    break;
                case ColumnType.StarRating:
                    (game).DrawStyledString(contents.starrating.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
                    break;
                case ColumnType.Amount:
                    (game).DrawStyledString(contents.count.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
                    break;
            }
        }
        internal override EditorMode LeftClickValue(ColumnType currentColumn)
        {
            // Boxes that are neither items nor loot recipes have no item to pick, so they get the
            // base class's click behaviour for every column.
            if (contents.boxContentType != BoxContentType.ITEMS && contents.boxContentType != BoxContentType.LOOTTABLERECIPE)
                return base.LeftClickValue(currentColumn);
            // The action stays null unless the column is ItemID, so every other column falls
            // through to the base class at the end.
            System.Action<int> action = null;
            int startingVal = -1;
            switch (currentColumn)
            {
                case ColumnType.ItemID:
                    // This closure writes straight into the contents field when the picker reports
                    // a choice.
                    action = (int value) =>
                        contents.itemID = value;
                    startingVal = contents.itemID;
                    break;
            }
            if (action != null)
            {
                // The picker opens on the current item ID and is returned as the next editor mode.
                ItemPicker itemPicker = new ItemPicker(startingVal, action, PickupType.MAX);
                itemPicker.Purpose = "Pick item for secret box";
                return itemPicker;
            }
            return base.LeftClickValue(currentColumn);
        }

        /// <summary>
        /// Amount and star rating are stepped by the given amount and then clamped. Any other
        /// column is ignored.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            switch (currentColumn)
            {
                case ColumnType.Amount:
                    // Item boxes can hold up to 1,000,000 of an item, while every other content
                    // type is capped at 100. For example, a loot recipe with count 95 adjusted by
                    // +10 clamps to 100, and no box can go below 1.
                    if (contents.boxContentType == BoxContentType.ITEMS)
                        contents.count = Microsoft.Xna.Framework.MathHelper.Clamp(contents.count + amount, 1, 1000000);
                    else contents.count = Microsoft.Xna.Framework.MathHelper.Clamp(contents.count + amount, 1, 100);
                    break;
                case ColumnType.StarRating:
                    // Star rating stays between 1 and 5, so adjusting 4 by +3 gives 5.
                    contents.starrating = Microsoft.Xna.Framework.MathHelper.Clamp(contents.starrating + amount, 1, 5);
                    break;
            }
        }

        /// <summary>
        /// Only BoxContent is edited as an enum, using the values of BoxContentType.
        /// </summary>
        internal override System.Type GetEnumToSet(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.BoxContent:
                    return typeof(BoxContentType);
            }
            return base.GetEnumToSet(type);
        }

        internal override int GetEnumValue(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.BoxContent:
                    return (int)contents.boxContentType;
            }
            return base.GetEnumValue(currentColumn);
        }

        /// <summary>
        /// The int chosen from the enum list is cast back to BoxContentType. The base SetValue
        /// still runs for every column after that.
        /// </summary>
        internal override void SetValue(ColumnType currentColumn, int newVal)
        {
            switch (currentColumn)
            {
                case ColumnType.BoxContent:
                    contents.boxContentType = (BoxContentType)newVal;
                    break;
            }
            base.SetValue(currentColumn, newVal);
        }
    }

    /// <summary>
    /// A row that shows and adjusts a list of GUI sliders, one slider per column.
    /// </summary>
    class StatValue : RowValue
    {
        List<MonoProtoFramework.GUI.GUIControlSlider> sliders;
        public StatValue(List<MonoProtoFramework.GUI.GUIControlSlider> sliders, string name)
        {
            this.sliders = sliders;
            this.Name = name; 
        }
        internal override void Draw(MonoProtoFramework.BaseGame game, Microsoft.Xna.Framework.Vector2 position, ColumnType colType)
        {
            // The slider index is the column's integer value minus 34. A column with value 36 maps
            // to slider 2, and it is drawn only if the list holds at least three sliders. Columns
            // outside that range draw nothing.
            int index = (int)colType - 34;
            if (index >= 0 && index < sliders.Count)
            {
                game.DrawStyledString(sliders[index].GetValue(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
            }
        }

        /// <summary>
        /// Uses the same column-to-index offset as Draw and hands the amount to the slider's own
        /// AdjustValue. Out-of-range columns are ignored.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            int index = (int)currentColumn - 34;
            if (index >= 0 && index < sliders.Count)
            {
                sliders[index].AdjustValue(amount);
            }
        }
    }

    /// <summary>
    /// A row for one level in a shop's list of reputation upgrades. It shows and edits the
    /// reputation cap, the two upgrade choices and the spawner's settings for up to four shopper
    /// spawns.
    /// </summary>
    class ShopSpawnerValue : RowValue
    {
        /// <summary>
        /// The whole level list is kept, not just the displayed level, so that spawn-rate changes
        /// can be pushed to the levels before and after this one.
        /// </summary>
        List<RepUpgrade> shopLevels;
        /// <summary>
        /// The spawner is read from the list each time it is used, so it always belongs to the
        /// level at displayedIndex.
        /// </summary>
        ShopSpawner shopspawner { get { return shopLevels[displayedIndex].shopSpawner; } }
        /// <summary>
        /// Starts at -1 but is always overwritten by the constructor. Every access indexes the list
        /// with it.
        /// </summary>
        int displayedIndex = -1;
        public ShopSpawnerValue (List<RepUpgrade> levels, int index, string name) : base() 
        {
            shopLevels = levels;
            displayedIndex = index;
            Name = name;
        }

        /// <summary>
        /// Stat1, Stat19 and Stat20 show level data, and Stat2 to Stat5 show the spawner's spread
        /// and its first spawn entry. Each later group of four columns shows the next spawn entry's
        /// behaviour, chance, chances per spawn and rate. Each later group is drawn only when the
        /// spawner has that many entries, so missing entries leave blank cells.
        /// </summary>
        internal override void DrawCentered(MonoProtoFramework.BaseGame game, Microsoft.Xna.Framework.Vector2 position, ColumnType colType)
        {
            switch (colType)
            {
                case ColumnType.Stat1:
                    game.DrawStyledString(shopLevels[displayedIndex].RepCap.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
                case ColumnType.Stat19:
                    game.DrawStyledString(shopLevels[displayedIndex].firstUpgrade.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
                case ColumnType.Stat20:
                    game.DrawStyledString(shopLevels[displayedIndex].secondUpgrade.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;

                case ColumnType.Stat2:
                    game.DrawStyledString(shopspawner.SpreadWithinHour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
                case ColumnType.Stat3:
                    game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[0].ChanceOfSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
                case ColumnType.Stat4:
                    game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[0].ChancesPerSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
                case ColumnType.Stat5:
                    game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[0].SpawnRatePerHour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                    break;
            }
            // Second spawn entry (index 1), shown in Stat6 to Stat9.
            if (shopspawner.potentialSpawnsWithinShop.Count > 1)
            {
                switch (colType)
                {
                    case ColumnType.Stat6:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[1].shopperBehaviour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat7:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[1].ChanceOfSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat8:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[1].ChancesPerSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat9:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[1].SpawnRatePerHour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                }
            }
            // Third spawn entry (index 2), shown in Stat10 to Stat13.
            if (shopspawner.potentialSpawnsWithinShop.Count > 2)
            {
                switch (colType)
                {
                    case ColumnType.Stat10:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[2].shopperBehaviour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat11:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[2].ChanceOfSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat12:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[2].ChancesPerSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat13:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[2].SpawnRatePerHour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                }
            }
            // Fourth spawn entry (index 3), shown in Stat14 to Stat17.
            if (shopspawner.potentialSpawnsWithinShop.Count > 3)
            {
                switch (colType)
                {
                    case ColumnType.Stat14:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[3].shopperBehaviour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat15:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[3].ChanceOfSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat16:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[3].ChancesPerSpawn.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                    case ColumnType.Stat17:
                        game.DrawStyledString(shopspawner.potentialSpawnsWithinShop[3].SpawnRatePerHour.ToString(), position, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Right, null, 0, 1f);
                        break;
                }
            }
        
        }
    
        /// <summary>
        /// Both upgrade columns are chosen from RepUpgradeType.
        /// </summary>
        internal override System.Type GetEnumToSet(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.Stat19:
                case ColumnType.Stat20:
                    return typeof(RepUpgradeType);
            }
            return base.GetEnumToSet(type);
       }

        /// <summary>
        /// Reports the current first or second upgrade of the displayed level as an int, for the
        /// enum chooser to start from.
        /// </summary>
        internal override int GetEnumValue(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.Stat19:
                    return (int)shopLevels[displayedIndex].firstUpgrade;
                case ColumnType.Stat20:
                    return (int)shopLevels[displayedIndex].secondUpgrade;
            }
            return base.GetEnumValue(currentColumn);
        }

        /// <summary>
        /// The incoming amount is scaled down before use.
        /// </summary>
        internal override void AdjustValue(ColumnType currentColumn, int amount)
        {
            // Integer division truncates toward zero. An amount of 25 becomes 2, 9 becomes 0, and
            // -15 becomes -1, so small adjustments change nothing.
            amount /= 10;
            switch (currentColumn)
            {
                case ColumnType.Stat1:
                    // Each scaled unit moves the cap by 50, kept between 100 and 30000. For
                    // example, a cap of 200 adjusted by 30 becomes 3 units, giving 350.
                    shopLevels[displayedIndex].RepCap = Microsoft.Xna.Framework.MathHelper.Clamp(shopLevels[displayedIndex].RepCap + 50 * amount, 100, 30000);
                    break;


                case ColumnType.Stat2:
                    shopspawner.SpreadWithinHour = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.SpreadWithinHour + amount, 1, 100);
                    break;
                case ColumnType.Stat3:
                    shopspawner.potentialSpawnsWithinShop[0].ChanceOfSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[0].ChanceOfSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat4:
                    shopspawner.potentialSpawnsWithinShop[0].ChancesPerSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[0].ChancesPerSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat5:
                    // The first entry's spawn rate may reach 0 and is capped at 40, while the
                    // later entries' rates stay between 1 and 100. After the change, the new rate
                    // is spread to the other levels.
                    shopspawner.potentialSpawnsWithinShop[0].SpawnRatePerHour = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[0].SpawnRatePerHour + amount, 0, 40);
                    SetSpawnRateForOtherLevels(0, amount);
                    break;

                // Stat6, Stat10 and Stat14 show shopper behaviour but have no case here, so
                // adjusting them does nothing.
                case ColumnType.Stat7:
                    shopspawner.potentialSpawnsWithinShop[1].ChanceOfSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[1].ChanceOfSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat8:
                    shopspawner.potentialSpawnsWithinShop[1].ChancesPerSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[1].ChancesPerSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat9:
                    shopspawner.potentialSpawnsWithinShop[1].SpawnRatePerHour = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[1].SpawnRatePerHour + amount, 1, 100);
                    SetSpawnRateForOtherLevels(1, amount);
                    break;

                case ColumnType.Stat11:
                    shopspawner.potentialSpawnsWithinShop[2].ChanceOfSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[2].ChanceOfSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat12:
                    shopspawner.potentialSpawnsWithinShop[2].ChancesPerSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[2].ChancesPerSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat13:
                    shopspawner.potentialSpawnsWithinShop[2].SpawnRatePerHour = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[2].SpawnRatePerHour + amount, 1, 100);
                    SetSpawnRateForOtherLevels(2, amount);
                    break;

                case ColumnType.Stat15:
                    shopspawner.potentialSpawnsWithinShop[3].ChanceOfSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[3].ChanceOfSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat16:
                    shopspawner.potentialSpawnsWithinShop[3].ChancesPerSpawn = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[3].ChancesPerSpawn + amount, 1, 100);
                    break;
                case ColumnType.Stat17:
                    shopspawner.potentialSpawnsWithinShop[3].SpawnRatePerHour = Microsoft.Xna.Framework.MathHelper.Clamp(shopspawner.potentialSpawnsWithinShop[3].SpawnRatePerHour + amount, 1, 100);
                    SetSpawnRateForOtherLevels(3, amount);
                    break;
            }
        }

        /// <summary>
        /// Casts the chosen int back to RepUpgradeType for the displayed level's first or second
        /// upgrade, then runs the base SetValue.
        /// </summary>
        internal override void SetValue(ColumnType currentColumn, int newVal)
        {
            switch (currentColumn)
            {
                case ColumnType.Stat19:
                    shopLevels[displayedIndex].firstUpgrade = (RepUpgradeType)newVal;
                    break;
                case ColumnType.Stat20:
                    shopLevels[displayedIndex].secondUpgrade = (RepUpgradeType)newVal;
                    break;
            }
            base.SetValue(currentColumn, newVal);
        }

        /// <summary>
        /// Keeps one spawn entry's rate from going down as the level index goes up. A positive
        /// amount raises every later level to at least the new rate. Zero or a negative amount caps
        /// every earlier level at the new rate. For example, with rates 5, 8, 6 and level 1 raised
        /// to 10, level 2 becomes max(6, 10) = 10. If level 1 is lowered to 4 instead, level 0
        /// becomes min(5, 4) = 4. This expects every level's spawner to have an entry at the given
        /// index.
        /// </summary>
        void SetSpawnRateForOtherLevels(int spawner, int amount)
        {
            if (amount > 0)
            {
                int rate = shopspawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour;
                for (int i = displayedIndex + 1; i < shopLevels.Count; i++)
                {
                    shopLevels[i].shopSpawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour = Math.Max(shopLevels[i].shopSpawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour, rate);
                }
            }
            else
            {
                int rate = shopspawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour;
                for (int i = 0 ; i < displayedIndex; i++)
                {
                    shopLevels[i].shopSpawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour = Math.Min(shopLevels[i].shopSpawner.potentialSpawnsWithinShop[spawner].SpawnRatePerHour, rate);
                }
            }
        }
    }


    /// <summary>
    /// A row for one insect, showing its region, appear condition, active flag and an item found
    /// through the sim with the same UID.
    /// </summary>
    class InsectValue : RowValue
    {
        /// <summary>
        /// The insect's UID, also used as the key into SimManager.PermanentSimLookup when drawing
        /// the item column and naming the item picker.
        /// </summary>
        public int UID;
        public SimManager.Insect insect;
        public InsectValue(SimManager.Insect insect)
        {
            UID = insect.UID;
            Name = insect.GetName();

            this.insect = insect;
        }
        
        /// <summary>
        /// Draws the base name first, then the insect's sprite 30 pixels to the left of the name
        /// position.
        /// </summary>
        internal override void DrawName(MonoProtoFramework.BaseGame game, Microsoft.Xna.Framework.Vector2 namepos)
        {
            base.DrawName(game, namepos);
            game.DrawSprite(MonoProtoFramework.BaseGame.allSprites.GetExpandedSprite(insect.Sprite), new Microsoft.Xna.Framework.Vector2(namepos.X-30, namepos.Y), Microsoft.Xna.Framework.Color.White);
        }

        /// <summary>
        /// For the ItemID column, the item comes from NPCInfoManager.GetLike with index 0, using
        /// the NPC info preset of the sim found by this UID. If that gives an item, its info is
        /// drawn. Otherwise, and for every other column, the text from GetStringForColumn is drawn.
        /// </summary>
        internal override void Draw(MonoProtoFramework.BaseGame game, Microsoft.Xna.Framework.Vector2 location, ColumnType colType)
        {
            PickupableObject itemPickedUp = null;
            switch (colType)
            {
                case ColumnType.ItemID:
                    itemPickedUp = NPCInfoManager.GetLike(SimManager.PermanentSimLookup[UID].NPCInfoPreset, 0);
                    break;
            }
            if (itemPickedUp != null)
                DrawItemInfo(game, location, itemPickedUp);
            else
                (game).DrawStyledString(GetStringForColumn(colType), location, MonoProtoFramework.TextStyleEnum.TwoLines, MonoProtoFramework.GUI.TextAlignment.Center, null, 0, 1f);
        }

        /// <summary>
        /// Gives the text for region, appear condition and active flag, and an empty string for any
        /// other column. Draw and CompareTo both rely on that empty string to mean the column has
        /// no text.
        /// </summary>
        internal string GetStringForColumn(ColumnType colType)
        {
            switch (colType)
            {
                case ColumnType.SpawnRegion:
                    return insect.Region.ToString();
                case ColumnType.SpawnCondition1:
                    return insect.appearCondition.ToString();
                case ColumnType.Stat1:
                    return insect.Active.ToString();
            }
            return "";
        }

        /// <summary>
        /// Returns the sim's name for an ID, or "None set" when the lookup has no such key.
        /// </summary>
        internal string GetNPCName(int id)
        {
            if (SimManager.PermanentSimLookup.ContainsKey(id))
                return SimManager.PermanentSimLookup[id].Name;
            return "None set";
        }

        /// <summary>
        /// Reports the region or appear condition as an int so the enum chooser can start on the
        /// current value.
        /// </summary>
        internal override int GetEnumValue(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.SpawnRegion:
                    return (int)insect.Region;
                case ColumnType.SpawnCondition1:
                    return (int)insect.appearCondition;
            }
            return base.GetEnumValue(currentColumn);
        }

        /// <summary>
        /// Columns that have text compare the other row's string against this row's string, the
        /// reverse of the usual order. If this row is "Forest" and the other is "Beach", the result
        /// is "Beach".CompareTo("Forest"), which is negative. Columns without text use the base
        /// comparison.
        /// </summary>
        internal override int CompareTo(RowValue setB, ColumnType currentColumn)
        {
            InsectValue setBInsect = setB as InsectValue;
            if (GetStringForColumn(currentColumn) != "")
                return setBInsect.GetStringForColumn(currentColumn).CompareTo(GetStringForColumn(currentColumn));
            return base.CompareTo(setB, currentColumn);
        }

        /// <summary>
        /// Casts the chosen int back to RegionRep or SimpleConditionType. Unlike the other rows in
        /// this file, it returns without calling the base SetValue.
        /// </summary>
        internal override void SetValue(ColumnType currentColumn, int newVal)
        {
            switch (currentColumn)
            {
                case ColumnType.SpawnRegion:
                    insect.Region = (RegionRep)newVal;
                    break;
                case ColumnType.SpawnCondition1:
                    insect.appearCondition = (SimpleConditionType)newVal;
                    break;
            }
            return;
        }

        /// <summary>
        /// A right click resets the appear condition to Any or toggles the active flag. Other
        /// columns are ignored.
        /// </summary>
        internal override void RightClickValue(ColumnType currentColumn)
        {
            switch (currentColumn)
            {
                case ColumnType.SpawnCondition1:
                    insect.appearCondition = SimpleConditionType.Any;
                    break;

                case ColumnType.Stat1:
                    insect.Active = !insect.Active;
                    break;
            }
        }

        /// <summary>
        /// Region and appear condition are each chosen from their own enum type.
        /// </summary>
        internal override System.Type GetEnumToSet(ColumnType type)
        {
            switch (type)
            {
                case ColumnType.SpawnRegion:
                    return typeof(RegionRep);
                case ColumnType.SpawnCondition1:
                    return typeof(SimpleConditionType);
            }
            return base.GetEnumToSet(type);
        }

        /// <summary>
        /// Clicking Stat1 toggles the active flag in place and then still returns the base class's
        /// result for the column.
        /// </summary>
        internal override EditorMode LeftClickValue(ColumnType currentColumn)
        {
            System.Action<int> action = null;
            System.Action<int> characterSelect = null;
            int defaultValue = -1;
            switch (currentColumn)
            {
                case ColumnType.Stat1:
                    insect.Active = !insect.Active;
                    break;
            }
            if (action != null)
            {
                ItemPicker itemPicker = new ItemPicker(defaultValue, action, PickupType.MAX);
                itemPicker.Purpose = "Pick " + currentColumn.ToString() + " for " + SimManager.PermanentSimLookup[UID].Name;
                return itemPicker;
            }
            if (characterSelect != null)
            {
                return new CharacterPicker(defaultValue, characterSelect);
            }
            return base.LeftClickValue(currentColumn);
        }
    }
}
