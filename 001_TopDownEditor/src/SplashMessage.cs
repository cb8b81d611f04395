/*
 * Shows a splash screen while assets load, with one LoadAssets call per Update. Once loading ends,
 * A, any key, or a click on the Continue indicator sets Finished. MouseOverContinue is written in
 * Draw and read by the next Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;

namespace TopDownEditor {

	public class SplashMessage {

		public bool Finished;
		bool DoNotShowAgain;
		bool MouseOverContinue;

		int currentAsset = 0;

		public void Update() {
			if (!BaseGame.assetManager.AreAssetsLoaded()) {
				currentAsset = BaseGame.assetManager.LoadAssets();
				return;
			}
			if (BaseGame.WasButtonPressed(Buttons.A) || BaseGame.WasAnyKeyPressed() || (MouseOverContinue && GameStatePlayGame.IsPrimaryMouseButtonClicked())) {
				Finished = true;
			}

			if (BaseGame.WasButtonPressed(Buttons.X)) {
				DoNotShowAgain = !DoNotShowAgain;
			
			}
		}

		public void Draw(BaseGame game) {
			GameStatePlayGame.SPLASH_TEXTURE.DrawFullScreen();
			if (!BaseGame.assetManager.AreAssetsLoaded()) {
				game.DrawStyledString("Assets Loading..." + currentAsset, new Vector2(BaseGame.GameWindowWidth / 2, BaseGame.GameWindowHeight - 60), TextStyleEnum.SMALL_CENTRED);
				return;
			}
			Point cio = UI_Helpers.GetControlIndicatorSize("A", "Continue", false);
			// The indicator is centred using the width measured for the A label, even when E is
			// shown.
			MouseOverContinue = UI_Helpers.DrawControlIndicatorIsMouseOver(game, BaseGame.LastUsedController ? "A" : "E", "Continue", new Point(BaseGame.GameWindowWidth / 2 - cio.X / 2, BaseGame.GameWindowHeight - 80));
		}
	}
}
