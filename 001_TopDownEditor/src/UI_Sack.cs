/*
 * Shows the player's sack of collected stock one entry at a time and gives each entry's pickups to
 * the player when accepted. InitForUse compacts and orders the saved sack before base setup.
 * Update consumes the front entry on accept and finishes the screen once the sack is empty. Draw
 * shows that front entry over a pile of boxes, one per remaining entry.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.GUI;

namespace TopDownEditor
{
    public class UI_Sack : UI_ScreenBase
    {
        /// <summary>
        /// True when the mouse was over the accept hint on the last Draw; honoured only when the
        /// last input was not a controller.
        /// </summary>
        private bool mouseoverAccept = false;

        public UI_Sack(PlayerEntity parent) : base(parent) { }

        public override bool InitForUse()
        {
            Stock.CompactAndOrderListOfStock(GameStatePlayGame.saveData.PlayerData.sack);

            return base.InitForUse();
        }
             

        internal override void Update()
        {
            CommonUpdate();

            if (buttonDownOnUI)
            {
                if (GameStatePlayGame.keybindings.WasMappingPressed(MappingLookup.UI_ACCEPT) ||
                     (mouseoverAccept && !BaseGame.LastUsedController && GameStatePlayGame.IsPrimaryMouseButtonClicked()))
                {
                    SoundManager.PlaySound("Bubble", 1f, 0f, false);

                    // Grant the front entry's pickups, then drop it, so the next entry becomes the
                    // one Draw shows.
                    GameStatePlayGame.saveData.PlayerData.sack[0].AddPickupsToPlayer();
                    GameStatePlayGame.saveData.PlayerData.sack.RemoveAt(0);

                    if (GameStatePlayGame.saveData.PlayerData.sack.Count == 0)
                    {                      
                        Finished = true;
                    }
                }
            }
        }

        internal override void ResolutionChange() { }

        internal override void Draw(BaseGame game)
        {            
            if (GameStatePlayGame.saveData.PlayerData.sack.Count > 0)
            {
                for (int i = 0; i < GameStatePlayGame.saveData.PlayerData.sack.Count; i++)
                {                    
                    // Point(int) uses one value for X and Y, so each box shifts diagonally by
                    // (Count - i) * 4 pixels; with 3 entries the offsets are 12, 8 and 4, and the
                    // last box drawn lands on top.
                    UI_TileBox stackingbox = new UI_TileBox(new Rectangle(UIPositionManager.Sack_Box.OnScreenRect.Location + new Point((GameStatePlayGame.saveData.PlayerData.sack.Count - i) * 4), UIPositionManager.Sack_Box.OnScreenRect.Size), GameStatePlayGame.PaperTileBoxSource);

                    stackingbox.Draw(game);
                }                              

                game.DrawStyledString(GameStatePlayGame.saveData.PlayerData.sack[0].Count + " x " + GameStatePlayGame.saveData.PlayerData.sack[0].GetItemName(), UIPositionManager.Sack_Title.OnScreenPosition.ToVector2(), TextStyleEnum.PaperFunhouseTitle2, TextAlignment.Centre, null, 0, 1f);

                UI_Helpers.DrawExpandedSprite(game, GameStatePlayGame.saveData.PlayerData.sack[0].GetItemSprite(), UIPositionManager.Sack_Sprite.OnScreenPosition, Color.White);

                UI_Helpers.DrawStarRating(game, GameStatePlayGame.saveData.PlayerData.sack[0].StarRating, UIPositionManager.Sack_Rating.OnScreenPosition);

                mouseoverAccept = UI_SpecificHelp.DrawControlHint(game, UIPositionManager.Sack_Accept, MappingLookup.UI_ACCEPT);                        
                
            }            
        }       
    }
}
