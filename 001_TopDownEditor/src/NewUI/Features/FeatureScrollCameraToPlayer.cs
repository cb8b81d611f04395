/*
 * Each enabled update scrolls the camera to the player, but only while this element's root is the
 * current root or overlay.
 */
using MonoProtoFramework.NewUI;
namespace TopDownEditor.NewUI.Features
{
    internal class FeatureScrollCameraToPlayer : UIFeatureBase
    {
        public FeatureScrollCameraToPlayer(UIElementBase element) : base(element) {}

        protected override void EnabledUpdate(bool awaitClose)
        {
            if(base.Element.Root.IsCurrentRootOrOverlay)
                GameStatePlayGame.player.ScrollCameraToPlayer(false, false, 1f);
        }
    }
}
