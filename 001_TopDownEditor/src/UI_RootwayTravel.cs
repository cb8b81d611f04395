/*
 * Wraps the player's teleport map as a travel screen for one transport method. Setup prepares the
 * shared map and sets its method. Update forwards to the map; when the map finishes, this screen
 * closes only if the game's current transport method matches the one set here, and the map is
 * cleaned up either way.
 */
using MonoProtoFramework;
namespace TopDownEditor
{
    public class UI_RootwayTravel : UI_ScreenBase
    {
        private TransportMethod travelmethod = TransportMethod.Rootway;

        public UI_RootwayTravel(PlayerEntity parent) : base(parent)
        {

        }

        public void Setup(TransportMethod method)
        {
            // Setup must run before Update, since it initialises the shared map that Update and
            // Draw forward to.
            GameStatePlayGame.player.ui_TeleportMap.InitForUse();
            GameStatePlayGame.player.ui_TeleportMap.transportMethod = method;
            
            travelmethod = method;
        }

        internal override void Update()
        {
            CommonUpdate();

            if (IsExitKeyPressed())
            {
                Finished = true;
            }
            
            GameStatePlayGame.player.ui_TeleportMap.Update();

            if (GameStatePlayGame.player.ui_TeleportMap.Finished)
            {
                if (GameStatePlayGame.transportMethod == travelmethod)
                {
                    Finished = true;
                }

                GameStatePlayGame.player.ui_TeleportMap.Cleanup();
            }
        }

        public override bool ShouldPlayerAnimate()
        {
            return true;
        }

        internal override void Draw(BaseGame game)
        {
            GameStatePlayGame.player.ui_TeleportMap.Draw(game);
        }

        internal override void ResolutionChange()
        {
        }
    }
}
