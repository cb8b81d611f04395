using MonoProtoFramework;

namespace TopDownEditor
{
    /// <summary>
    /// Gives the framework's StringCache the names of the game's items and traits, when the game
    /// assembly loads.
    /// </summary>
    internal static class StringCacheNames
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            StringCache.ItemName = (id, stars) =>
            {
                PickupableObject item = LootManager.FullItemList.Find(i => i.UniqueID == id);
                string name = item != null ? item.Name : "Item " + id;
                return stars.HasValue && stars.Value > 0 ? name + " " + new string('*', stars.Value) : name;
            };
            StringCache.TraitName = id => ((ItemTrait)id).ToString();
        }
    }
}
