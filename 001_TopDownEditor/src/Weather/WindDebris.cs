/*
 * Pooled wind-blown debris that spawns at the upwind camera edge while windy and travels across
 * the view. StaticUpdate runs once per frame. It may spawn one piece, updates every pooled piece
 * against the visible camera area, and every 300 frames moves a shared zone where low types can
 * perform one loop. CreateDebris reuses dead instances before allocating new ones. Start rejects a
 * spawn whose path across the screen meets an interior mask. IDraws passes only live pieces to the
 * renderer, and none while in the mine.
 */
using System;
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
#region WindDebris

	class WindDebris : WeatherObject, IDraw {

		static List<WindDebris> debris;
		static List<IDraw> iDraws;
		static Rectangle leafLoopZone;

		bool live;
		bool begunLoop;

		int type;

		float animation;
		float bounce;
		float bounceVelocity;
		float speedMultiplier;
		float leafLoops;
		float loopRadius;
		float bounceWeight;

		NewSprite sprite;

		static WindDebris() {
			debris = new List<WindDebris>(16);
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
					foreach (var wind in debris)
						if (wind.live)
							iDraws.Add(wind);
				return iDraws;
			}
		}

		/// <summary>
		/// Takes the first dead instance in pool order. The pool never shrinks, so it holds as many
		/// pieces as were ever alive at once.
		/// </summary>
		static void CreateDebris(Vector2 position, WeatherSim weather, Rectangle camera) {
			WindDebris debris = null;
			foreach (var wind in WindDebris.debris)
				if (!wind.live) {
					debris = wind;
					break;
				}
			if (debris == null) {
				debris = new WindDebris(weather);
				WindDebris.debris.Add(debris);
			}
			debris.Start(position, camera);
		}

		public static void StaticUpdate(WeatherSim weather) {
			var camera = BaseGame.camera.GetVisibleArea();
			// The spawn chance is 1 in max(1, (1.1 - WindSpeed) * 150), truncated. WindSpeed 1.0
			// gives 1 in 15, and above about 1.093 a piece spawns every frame.
			if (weather.Windy && BaseGame.randgenerator.Next((int)Math.Max(1, ((1.1f - weather.WindSpeed) * 150))) == 0) {
				var position = new Vector2(camera.X, camera.Y + BaseGame.randgenerator.Next(camera.Height));
				// Negative wind blows leftward, so the spawn moves to the right edge.
				if (weather.WindValue < 0)
					position.X += camera.Width;
				CreateDebris(position, weather, camera);
			}
			foreach (var d in debris)
				d.Update(camera);
			// Every 300 frames the loop zone is re-placed with its top-left inside the visible
			// area and each side 128 to 255 pixels long.
			if (Renderer.Frames % 300 == 0)
				leafLoopZone = new Rectangle(camera.X + BaseGame.randgenerator.Next(camera.Width),
					camera.Y + BaseGame.randgenerator.Next(camera.Height), 128 + BaseGame.randgenerator.Next(128), 128 + BaseGame.randgenerator.Next(128));
			return;
		}

		public WindDebris(WeatherSim weather)
			: base(Types.WindStreak, Vector2.Zero, weather) {
			sprite = new NewSprite("Weather", "wind_debris", 2f);
			sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			sprite.SliceBordered(8, 8);
			return;
		}

		public void Start(Vector2 position, Rectangle camera) {
			live = true;
			this.position = position;
			// Probes 32x64 boxes every 64 pixels from the spawn to 64 past the downwind edge. Any
			// interior hit leaves the piece dead and free for reuse. Zero wind takes the leftward
			// branch.
			if (weather.WindValue > 0)
				for (int i = (int)position.X; i < camera.Right + 64; i += 64) {
					if (GameStatePlayGame.IsInInteriorMask(new Rectangle(i - 16, (int)position.Y - 48, 32, 64), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All)) {
						live = false;
						return;
					}
				}
			else
				for (int i = (int)position.X; i > camera.Left - 64; i -= 64) {
					if (GameStatePlayGame.IsInInteriorMask(new Rectangle(i - 16, (int)position.Y - 48, 32, 64), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.All)) {
						live = false;
						return;
					}
				}
			// Wind above 0.75 also allows types 6 and 7. The type selects the sprite row.
			if (weather.WindValue > 0.75f)
				type = BaseGame.randgenerator.Next(8);
			else
				type = BaseGame.randgenerator.Next(6);
			sprite.CurrentSliceY = type;
			bounceVelocity = -3;
			bounce = 0;
			begunLoop = false;
			leafLoops = 0;
			// Starting near 1000 leaves room for the decrements under leftward wind before the
			// modulo frame index could turn negative.
			animation = 1000 + (float)BaseGame.randgenerator.Next(100) / 100;
			// Speed varies per piece from 0.9 to 1.099, and bounce weight from 0.1 to 0.199.
			speedMultiplier = 0.9f + (float)BaseGame.randgenerator.Next(200) / 1000;
			bounceWeight = 0.1f + (float)BaseGame.randgenerator.Next(100) / 1000;
			return;
		}

		public void Update(Rectangle camera) {
			var prevAt = position.X;
			// The step per frame is (2 + WindSpeed*6) * speedMultiplier. WindSpeed 0.5 with a
			// multiplier of 1 gives 5 pixels.
			if (weather.WindValue > 0) {
				animation += 0.1f + weather.WindSpeed / 10;
				position.X += (2 + weather.WindSpeed * 6) * speedMultiplier;
			}
			else {
				animation -= 0.1f + weather.WindSpeed / 10;
				position.X -= (2 + weather.WindSpeed * 6) * speedMultiplier;
			}
			// A piece dies 32 pixels past either camera edge or on entering an on-screen interior
			// mask. Draw then skips it.
			if (position.X > camera.Right + 32)
				live = false;
			else if (position.X < camera.X - 32)
				live = false;
			else if (GameStatePlayGame.IsInInteriorMask(new Rectangle((int)position.X - 16, (int)position.Y - 16, 32, 32), Editor_InteriorMasks.MaskTypes.Interior, Editor_InteriorMasks.MaskFilter.OnScreen))
				live = false;
			else {
				// Types below 4 cycle through 4 frames, and the others through 8.
				if (type < 4)
					sprite.CurrentSliceX = (int)(animation) % 4;
				else
					sprite.CurrentSliceX = (int)(animation) % 8;
				// Types 5 to 7 hop. The offset rises by 3 at first, bounceWeight pulls it back,
				// and passing below 0 reverses the velocity. Types 0 to 4 weave sinusoidally and
				// may loop.
				if (type > 4) {
					bounce += bounceVelocity;
					bounceVelocity += bounceWeight;
					if (bounce > 0)
						bounceVelocity *= -1;
					sprite.Update(position + new Vector2(0, bounce));
				}
				else {
					var offset = Vector2.Zero;
					// While inside the loop zone, each frame has a 1 in 10 chance to begin a loop.
					if (!begunLoop && leafLoopZone.Contains(position.ToPoint()))
						if (BaseGame.randgenerator.Next(10) == 0)
							begunLoop = true;
					if (begunLoop && leafLoops < MathHelper.Pi * 2) {
						float loopRadius = 64;
						// Advances by 0.1*(0.5 + WindSpeed/2) radians per frame, capped at 2π.
						// WindSpeed 0 gives 0.05, so a loop takes about 126 frames.
						leafLoops = Math.Min(MathHelper.Pi * 2, leafLoops + 0.1f * (0.5f + weather.WindSpeed / 2));
						if (weather.WindValue > 0)
							offset.X = (float)Math.Cos(-leafLoops + MathHelper.PiOver2) * loopRadius;
						else
							offset.X = (float)Math.Cos(-leafLoops + MathHelper.PiOver2) * -loopRadius;
						// At angle 0 the offset is (0,0). It then traces a 64-pixel circle
						// downwind and upward, mirrored in x for leftward wind.
						offset.Y = (float)Math.Sin(-leafLoops + MathHelper.PiOver2) * loopRadius - loopRadius;
						// Gives back 75% of this frame's horizontal travel, so the piece nearly
						// holds still while circling.
						position.X -= (position.X - prevAt) * 0.75f;
						// The flag clears, but leafLoops stays at 2π, so a piece loops at most
						// once per Start.
						if (leafLoops >= MathHelper.Pi * 2)
							begunLoop = false;
					}
					sprite.Update(position + new Vector2(0,
						(float)Math.Sin(animation * 0.75f) * 16 +
						(float)Math.Sin(animation * 0.10f) * 8) + offset);
				}
			}
			base.Update();
		}

		PaletteSwapInstance IDraw.PaletteSwapInstance() { return null;  }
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

		public void DrawPartial(BaseGame game, int mistHeight) {
			return;
		}
	}

#endregion
}
