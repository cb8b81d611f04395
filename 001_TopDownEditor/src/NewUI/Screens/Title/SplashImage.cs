/*
 * Shows full-screen images one at a time ahead of the title menu, stepping through the Screens
 * enum each time the Next hint is activated. SetImage picks the frame and DrawUnique stretches it
 * over the render rectangle; reaching TITLE hands over to TitleScreens.SetScreen, which replaces
 * this root with the title menu.
 */
namespace TopDownEditor.NewUI.Screens.Title
{
    using Microsoft.Xna.Framework;
    using MonoProtoFramework;
    using MonoProtoFramework.NewSprites;
    using MonoProtoFramework.NewUI;
    using TopDownEditor.NewUI.Screens.Title;

    internal class SplashImage : UIElementBase
    {
        private TitleScreens.Screens screen;
        private SpriteFrame frame;
        private GameStateBase gameState;

        public SplashImage(UIElementBase parent, TitleScreens.Screens screen, GameStateBase gameState)
            : base(parent, false)
        {
            this.gameState = gameState;
            this.screen = screen;
            var next = new UI_ControlHint(Root, UIRoot.Corners.BottomLeft, "UI_Next", UIManagerBase.Actions.World_Use);
            next.Activated += Next;
            SetImage();
        }

        void Next()
        {
            // Steps to the next enum value: from SPLASH this goes to PCS, then to TITLE.
            screen++;
            if (screen == TitleScreens.Screens.TITLE)
            {
                TitleScreens.SetScreen(TitleScreens.Screens.TITLE, gameState);
            }
            else SetImage();
        }

        void SetImage() => this.frame = SpriteSheets.GetSpriteFrame("FullScreens", screen == TitleScreens.Screens.SPLASH ? "Intro Message" : screen == TitleScreens.Screens.PCS ? "TelneRelLogo" : "Haze");

        protected override void DrawUnique(BaseGame game, Color color)
        {
            this.frame.Draw(Renderer.RenderRectangle);
        }
    }

}
