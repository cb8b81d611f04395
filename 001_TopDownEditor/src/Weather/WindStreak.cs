/*
 * Pooled, short-lived wind streak animations. While WindSpeed is above 0.25, StaticUpdate may
 * spawn one streak per frame at a random point in the visible area, then updates every pooled
 * streak. CreateWind reuses the first dead streak before adding a new one. Each streak plays one
 * of three frame sequences once, drifts with the wind, is flipped for leftward wind, and dies when
 * its sequence ends. IDraws passes only live streaks to the renderer, and none while in the mine.
 */
using System.Collections.Generic;
using System.Linq;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TopDownEditor.Weather {
#region WindStreak

	class WindStreak : WeatherObject, IDraw {

		static readonly string[][] spriteNames;
		static List<WindStreak> windStreaks;
		static List<IDraw> iDraws;

		bool live;

		int type;

		float animation;

		NewSprite sprite;

		static WindStreak() {
			// Builds three frame-name sequences of 15, 16 and 15 entries, named wind_a_, wind_b_
			// and wind_c_ followed by the index. The type picks the sequence.
			spriteNames = new string[][] {
				new string[15],new string[16],new string[15]};
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < spriteNames[i].Length; j++)
					spriteNames[i][j] = i == 1 ? "wind_b_" + j :
						(i == 0 ? "wind_a_" + j : "wind_c_" + j);
			windStreaks = new List<WindStreak>(16);
			iDraws = new List<IDraw>(16);
		}

		/// <summary>
		/// One shared list is cleared on each read, so a caller must finish with the result before
		/// reading again.
		/// </summary>
		public static List<IDraw> IDraws {
			get {
				iDraws.Clear();
				if (!GameStatePlayGame.IsInMine)
					foreach (var wind in windStreaks)
						if (wind.live)
							iDraws.Add(wind);
				return iDraws;
			}
		}

		static void CreateWind(Vector2 position, WeatherSim weather) {
			WindStreak windStreak = null;
			foreach(var wind in windStreaks)
				if(!wind.live) {
					windStreak = wind;
					break;
				}
			if(windStreak == null) {
				windStreak = new WindStreak(weather);
				windStreaks.Add(windStreak);
			}
			windStreak.Start(position);
		}

		public static void StaticUpdate(WeatherSim weather) {
			// The spawn chance is 1 in (int)((1.05 - WindValue)*50). WindValue 0.5 gives 1 in 27.
			if (weather.WindSpeed > 0.25f && BaseGame.randgenerator.Next((int)((1.05f - weather.WindValue)*50)) == 0) {
				var camera = BaseGame.camera.GetVisibleArea();
				var position = new Vector2(camera.X + BaseGame.randgenerator.Next(camera.Width),
					camera.Y + BaseGame.randgenerator.Next(camera.Height));
				CreateWind(position, weather);
			}
			foreach (var wind in windStreaks)
				wind.Update();
			return;
		}

		public WindStreak(WeatherSim weather)
			: base(Types.WindStreak, Vector2.Zero, weather) {
			sprite = new NewSprite(2f);
			return;
		}

		public void Start(Vector2 position) {
			live = true;
			this.position = position;
			type = BaseGame.randgenerator.Next(3);
			animation = 0;
			sprite.SpriteEffect = weather.WindValue > 0 ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
			// Checks a 32-pixel-high box downwind of the spawn, 128 + WindValue*256 wide, and a
			// hit leaves the streak dead. With -0.5 the leftward box runs from 256 left of the
			// spawn up to it. Zero wind skips both checks.
			if (weather.WindValue > 0 && GameStatePlayGame.IsInInteriorMask(new Rectangle((int)position.X, (int)position.Y,
							128 + (int)(weather.WindValue * 256), 32), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All))
				live = false;
			if (weather.WindValue < 0 && GameStatePlayGame.IsInInteriorMask(new Rectangle((int)position.X - 128 + (int)(weather.WindValue * 256), (int)position.Y,
							128 - (int)(weather.WindValue * 256), 32), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All))
				live = false;
			return;
		}

		public override void Update() {
			// With WindSpeed 0.6 the frame advances 0.2 per update, so a 15-frame sequence lasts
			// 75 updates. The drift is WindValue*2 pixels.
			animation += 0.1f + weather.WindSpeed / 6;
			position.X += weather.WindValue * 2;
			// The end check comes before indexing, so (int)animation always stays inside the
			// sequence.
			if (animation >= spriteNames[type].Length)
				live = false;
			else {
				// Sets the current frame's sprite by name, then re-centres it and tints it to 75%
				// white.
				sprite.SetSprite("Weather/Wind", spriteNames[type][(int)animation], false);
				sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
				sprite.Color = Color.White * 0.75f;
				sprite.Update(position);
			}
			base.Update();
		}

		PaletteSwapInstance IDraw.PaletteSwapInstance() { return null; }
		public int GetAddress() { return 0; }
		public int GetMaxHeight() { return (int)position.Y + 64; }
		public int GetLayer() { return 1; }

		public void Draw(BaseGame game) {
			if (live)
				sprite.Draw();
			return;
		}

		/// <summary>
		/// Reports liveness, not an actual screen test.
		/// </summary>
		public bool IsOnScreen() {
			return live;
		}

		public void DrawPartial(BaseGame game, int mistHeight) { return; }
	}

#endregion
}
