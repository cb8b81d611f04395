namespace TopDownEditor
{
    /// <summary>
    /// The shops' balance data (moods' rep, perks, shop levels and their spawners) in the generic
    /// data editor; Ctrl+S saves it.
    /// </summary>
    internal class Editor_ShopData : GenericDataEditor
    {
        public Editor_ShopData() : base(GameStatePlayGame.shopBalance)
        {
            Save = delegate { GameStatePlayGame.shopBalance.Save(); };
        }
    }
}
