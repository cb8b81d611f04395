/*
 * Simulates screen-space rain or snow as a fixed pool of small rectangles, with glowing specks
 * shown instead when neither is on. Update moves each drop down and sideways and respawns it at
 * random; rain may also spawn a splash emitter and a ripple at the drop's world position. Draw
 * shows only the first showOnscreen drops, a count that ramps up after StartRain and down after
 * StopRain until the weather switches off. RainStickRain starts rain at most once per in-game day,
 * and its flag clears when the day changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using Microsoft.Xna.Framework.Audio;

namespace TopDownEditor
{
	public class WeatherSim
	{
		/// <summary>
		/// Pool of 1000 drops in screen pixels, created once; drops are recycled, never added or
		/// removed.
		/// </summary>
		private List<Rectangle> onscreenStuff = new List<Rectangle>();
		public bool Snowing;
		public bool IsRaining;
		/// <summary>
		/// Drops drawn and able to splash. It moves in steps of 5 and is capped below 1000 after
		/// StartRain, so it never indexes past the pool.
		/// </summary>
		private int showOnscreen = 20;
		private int ONSCREEN_MAX = 1000;
		/// <summary>
		/// With windDirectionMaximum at its default 0, Next(-4, 0) gives -4 to -1, so drops drift
		/// left 1–4 pixels per update.
		/// </summary>
		private int windDirectionMinimum = -4;
		private int windDirectionMaximum;
		public bool GlowyStuff;
		private List<Glow> glowyStuff = new List<Glow>();
		private bool slowlyStopWeather = false;
		private int incCounter;
		private SoundEffectInstance sound;
		public bool RainStickRainedOnDay;

		public WeatherSim()
		{

			for (int x = 0; x < ONSCREEN_MAX; x++)
			{
				// Snowing is still false here, so every drop is 2×4 pixels, spread over twice the
				// window width and 1000 pixels down.
				onscreenStuff.Add(new Rectangle(BaseGame.randgenerator.Next(BaseGame.GameWindowWidth * 2), BaseGame.randgenerator.Next(1000), Snowing ? 2 : 2, Snowing ? 3 : 4));
			}
			for (int x = 0; x < 50; x++)
			{
				glowyStuff.Add(new Glow());
			}
		}

		internal void Draw(BaseGame game)
		{
			if (IsWeatherOn())
			{
				for (int x = 0; x < showOnscreen; x++)
				{
					game.DrawColoredRectangle(onscreenStuff[x], Snowing ? Color.White : GameStatePlayGame.DARK_WATER_COLOR);
				}
			}
			else
			{
				if (GlowyStuff)
					for (int x = 0; x < glowyStuff.Count; x++)
					{
						game.DrawColoredRectangle(glowyStuff[x].location, Color.Yellow * glowyStuff[x].glow);
					}
			}

		}

		internal void Update()
		{
			if (RainStickRainedOnDay && GameStatePlayGame.DayChanged)
			{
				RainStickRainedOnDay = false;
			}
			if (IsWeatherOn())
			{
				if (slowlyStopWeather)
				{
					// Fades out by 5 drops per update and turns the weather off below 5: from 20
					// that takes 4 updates.
					showOnscreen -= 5;
					if (showOnscreen < 5)
					{
						IsRaining = false;
						Snowing = false;
						slowlyStopWeather = false;
					}
				}
				else if (showOnscreen < ONSCREEN_MAX)
				{
					// Adds 5 drops every 10 updates until the cap is reached.
					incCounter++;
					if (incCounter == 10)
					{
						showOnscreen += 5;
						incCounter = 0;
					}
				}
				for (int x = 0; x < onscreenStuff.Count; x++)
				{
					// Fall speed alternates by index: snow falls 2 or 3 pixels per update, rain 5
					// or 6.
					int mult = Snowing ? 2 + x % 2 : 5 + x % 2;
					// The lower a drop is, the likelier it is to respawn; any drop at y 2000 or
					// below always respawns.
					if (onscreenStuff[x].Y > BaseGame.randgenerator.Next(2000))
					{
						// Splash emitters are capped at (showOnscreen / 50) × 10: with 325 drops
						// that is 60, and below 50 drops there are none.
						if (IsRaining && x < showOnscreen && GameStatePlayGame.pengine.Emitters.Count < (showOnscreen / 50) * 10)
						{
							// The drop's screen position plus the window's world location gives
							// the world point that is tested.
							if (GameStatePlayGame.currentMap.CanRainHere(onscreenStuff[x].Location + BaseGame.PixelWindowRect.Location))
							{
								GameStatePlayGame.pengine.AddEmitter(new ParticleEmitter(onscreenStuff[x].Location.ToVector2() + BaseGame.PixelWindowRect.Location.ToVector2(), new Vector2(0, -1), 0.5f, 5, 90, 90, 5, GameStatePlayGame.DARK_WATER_COLOR, 200, true, false, 0));
								//Check for Ripple
								if (GameStatePlayGame.currentMap.IsInWater(onscreenStuff[x].Location + BaseGame.PixelWindowRect.Location))
								{
									GameStatePlayGame.AddRipple(onscreenStuff[x].Location.X + BaseGame.PixelWindowRect.Location.X, onscreenStuff[x].Location.Y + BaseGame.PixelWindowRect.Location.Y, 50, 50, 1, RippleScenery.DURATION);
								}
							}
						}
						// Respawns within the visible height and keeps the drop's size.
						onscreenStuff[x] = new Rectangle(BaseGame.randgenerator.Next(BaseGame.GameWindowWidth * 2), BaseGame.randgenerator.Next(BaseGame.GameWindowHeight), onscreenStuff[x].Width, onscreenStuff[x].Height);
					}
					else
					{
						onscreenStuff[x] = new Rectangle(onscreenStuff[x].X + BaseGame.randgenerator.Next(windDirectionMinimum, windDirectionMaximum), onscreenStuff[x].Y + mult, onscreenStuff[x].Width, onscreenStuff[x].Height);
					}
				}
			}
			else
			{
				// Glows animate only while there is no rain or snow.
				if (GlowyStuff)
					for (int x = 0; x < glowyStuff.Count; x++)
					{
						glowyStuff[x].Update();
					}
			}
		}

		public bool IsWeatherOn()
		{
			return Snowing || IsRaining;
		}

		internal void StartRain()
		{
			if (!IsRaining)
			{
				// The looping rain sound is created only if none is already held.
				if (sound == null)
					sound = SoundManager.PlayLoopingSoundWithFadeIn("Rain",1);

				IsRaining = true;
				showOnscreen = 5;
				// Each rain picks a new cap from 200 to 999 and starts from 5 drops.
				ONSCREEN_MAX = BaseGame.randgenerator.Next(800)+200;
			}

		}

		internal void StopRain()
		{
			if (IsRaining)
			{
				if (sound != null)
				{
					sound.Stop();
					sound = null;
				}
				// Rain stays on until the fade in Update brings the count below 5.
				slowlyStopWeather = true;
			}
		}

		internal void RainStickRain()
		{
			// Once per day: the flag is cleared by Update when the day changes. StartRain does
			// nothing if it is already raining.
			if (!RainStickRainedOnDay)
			{
				SoundManager.PlaySound("Thunderclap");
				GameStatePlayGame.FadeIn(0.5, Color.White);
				RainStickRainedOnDay = true;
				StartRain();
			}
		}
	}

	public class Glow
	{
		public Rectangle location;
		public float glow;
		public bool incglow = true;
		public float glowspeed = 0.01f;

		public Glow()
		{
			// Placed at random inside the visible world rectangle, as a 4×4 speck starting at 0.1
			// brightness.
			location.X = BaseGame.randgenerator.Next(BaseGame.PixelWindowRect.X, BaseGame.PixelWindowRect.X + BaseGame.PixelWindowRect.Width);
			location.Y = BaseGame.randgenerator.Next(BaseGame.PixelWindowRect.Y, BaseGame.PixelWindowRect.Y + BaseGame.PixelWindowRect.Height);
			location.Width = 4;
			location.Height = 4;
			glow = 0.1f;
			
			// Next(1, 5) gives a divisor from 1 to 4, so the speed stays finite.
			glowspeed = 0.05f / BaseGame.randgenerator.Next(1, 5);
		}

		internal void Update()
		{
			// Brightens past 1, then dims below 0 and reappears at a new random spot. While
			// brightening it rises one pixel on roughly one update in five.
			if (incglow)
			{
				glow += glowspeed;
				if (glow > 1)
				{
					incglow = false;
				}
				if (BaseGame.randgenerator.Next(5) == 1)
				{
					location.Y--;
				}
			}
			else
			{
				glow -= glowspeed;
				if (glow < 0)
				{
					location.X = BaseGame.randgenerator.Next(BaseGame.PixelWindowRect.X, BaseGame.PixelWindowRect.X + BaseGame.PixelWindowRect.Width);
					location.Y = BaseGame.randgenerator.Next(BaseGame.PixelWindowRect.Y, BaseGame.PixelWindowRect.Y + BaseGame.PixelWindowRect.Height);
					incglow = true;
				}
			}
		}
	}
}
