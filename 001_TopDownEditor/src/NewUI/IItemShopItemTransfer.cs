namespace TopDownEditor.NewUI
{
    /// <summary>
    /// This is implemented by the shop screen that hands a finished mix to the player.
    /// </summary>
    interface IItemShopItemTransfer
    {
        void CompleteItemTransfer(ApothCustomMix mix);
        void GivePlacebo();
        /// <summary>
        /// Move player to counter if no other screens need to slide in or out and they are at the far side of the screen
        /// </summary>
        void MovePlayerToCounterIfAppropriate();
    }
}
