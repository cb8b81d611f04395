/*
 * Plays the intro as a timed slideshow made of one music track, full-screen pictures, text panels
 * in the corners and voice lines, each scheduled by the constructor in seconds from the start.
 * Time only advances in DrawUnique while this root is current, and the same check pauses and
 * resumes the music, so the schedule waits while another root is on top. Whenever a voice line
 * stops playing, every text panel already showing fades out. The intro ends when the music stops,
 * either by running out or through the confirmed skip popup. Update then closes the other roots
 * and starts the first day.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Overlays;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TopDownEditor.NewUI.Screens
{
	class IntroStory : UIElementBase
	{
		/// <summary>
		/// This is the track whose Stopped state ends the intro. The confirm action in Skip stops
		/// it.
		/// </summary>
		SoundEffectInstance music;
		List<FadeSprite> sprites;
		List<Audio> audios;
		float time;
		/// <summary>
		/// Suffix used for the voice asset names and for the sprite group of the text panels.
		/// </summary>
		string language = "EN";
		UILabel skipText;
		int holdSkip = 0;
		UIFeature_Pressable skip;
		public static void Begin()
		{
			UIRoot finishRoot = MonoProtoFramework.NewUI.UIManagerBase.Instance.AddNewRoot(false, false, false, UIRoot.SoundSets.None, null);
			finishRoot.RunHDDraw = true;
			finishRoot.SetCloseAnimation(MonoProtoFramework.NewUI.UIElementBase.AnimationTypes.None, 1, 1, null);
			new IntroStory(finishRoot);
			// The cursor is hidden while the intro is current, so it is shown again once the root
			// closes.
			finishRoot.AfterClose += new Action(() => { BaseGame.ForceHideCursor = false; });
		}

		public IntroStory(UIElementBase parent) : base(parent)
		{
			music = SoundManager.Play("Intro_Music_Temp",ConfigSetup.GetMusicVolume());
			sprites = new List<FadeSprite>();
			audios = new List<Audio>();
			// Start times are seconds on the intro clock. The last argument scales the fade speed,
			// so 0.15 fades in half as fast as the default of 0.3.
			AddSprite(0, "blank", 1f);
			AddSprite(2, "shoe", 0.15f);
			AddText(7.5f, "1", language, Corners.TopLeft);
			AddAudio(8,"Intro_VO_1_"+language);
			AddSprite(11, "children", 0.25f);
			AddText(12.5f, "2", language, Corners.BottomRight);
			AddAudio(13, "Intro_VO_2_" + language);
			AddSprite(18, "bill", 0.3f);
			AddText(18, "3", language, Corners.BottomLeft);
			AddAudio(18.5f, "Intro_VO_3_" + language);
			AddSprite(22, "bill_house", 0.3f);
			AddText(23, "4", language, Corners.BottomLeft);
			AddAudio(23.5f, "Intro_VO_4_" + language);
			AddSprite(27, "twins", 0.3f);
			AddText(27, "5", language, Corners.TopLeft);
			AddAudio(27.8f, "Intro_VO_5_" + language);
			AddSprite(32, "twins_bill", 0.3f);
			AddText(32.5f, "6", language, Corners.BottomRight);
			AddAudio(33, "Intro_VO_6_" + language);
			AddSprite(38, "fire", 0.3f);
			AddText(39, "7", language, Corners.BottomLeft);
			AddAudio(39.8f, "Intro_VO_7_" + language);
			AddSprite(42, "fire_twins", 0.3f);
			AddText(43, "8", language, Corners.BottomRight);
			AddAudio(43.6f, "Intro_VO_8_" + language);
			AddSprite(46.5f, "house", 0.3f);
			AddText(48, "9", language, Corners.TopLeft);
			AddAudio(48, "Intro_VO_9_" + language);
			AddSprite(50, "house_stars", 0.15f);
			AddText(52.5f, "10", language, Corners.BottomLeft);
			AddAudio(53, "Intro_VO_10_" + language);
			AddSprite(56, "black", 0.15f);
			// Pressing BackButton on this element opens the skip question rather than ending the
			// intro at once.
			skip = (AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.BackButton, null, UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Click, false, new Action(Skip))) as UIFeature_Pressable);
		}

		private void Skip()
		{
			// Every other root is destroyed, so only this root remains under the skip popup.
			CloseLowerRoots();
			PopUpBoxPrefab.PopUpSimpleText("UI_Intro_SkipQuestion", "UI_Skip", new Action(() => { music.Stop(); }), 0, UIRoot.ClickOutsideActions.Cancel, 180).AddCancelButton();
			// The cursor is shown for the popup. Update hides it again only while this root is
			// current.
			BaseGame.ForceHideCursor = false;
		}

		void HideTexts()
		{
			foreach (var v in sprites)
			{
				v.HideText();
			}
		}

		void CloseLowerRoots()
		{
			for (int i = Manager.Roots.Count - 1; i >= 0;--i)
			{
				if (Manager.Roots[i] != Root)
				{
					Manager.Roots[i].Destroy();
				}
			}
		}

		void AddAudio(float start, string name)
		{
			audios.Add(new Audio(name, start, this));
		}

		void AddSprite(float start, string frame,float fadeMultiplier = 0.3f)
		{
			sprites.Add(new FadeSprite(this, start, frame, fadeMultiplier));
		}
		void AddText(float start, string frame, string language, Corners corner)
		{
			sprites.Add(new FadeSprite(this, start, frame,1f, language, (UIDefinitions.Corners)corner));
		}

		protected override void Update()
		{
			if (Root.IsCurrentRootOrOverlay)
			{
				BaseGame.ForceHideCursor = true;
			}
			// Reached either at the natural end or after a confirmed skip. It closes everything
			// and hands off to the first day of play.
			if (music.State == SoundState.Stopped)
			{
				CloseLowerRoots();
				Manager.RequestCloseRoot();
				GameStatePlayGame.IntroFadeIn();
				GameStatePlayGame.StartIntro_Day1Pott();
			}
		}


		protected override void DrawUnique(BaseGame game, Color color)
		{
			if (!Root.IsCurrentRootOrOverlay)
			{
				music.Pause();
				return;
			}
			if (music.State == SoundState.Paused)
			{
				music.Play();
			}
			// The clock advances only past the check above, so time spent paused does not move the
			// schedule. Whole Milliseconds are used, so fractions under one millisecond are
			// dropped.
			time += (float)BaseGame.gametime.ElapsedGameTime.Milliseconds / 1000;
			foreach (var v in sprites)
			{
				v.TimeUpdate(time);
			}
			foreach (var v in audios)
			{
				v.TimeUpdate(time);
			}
		}

		protected override void HDDrawUnique()
		{
		}

		private enum Corners
		{
			TopLeft,
			TopRight,
			BottomLeft,
			BottomRight,
		}

		/// <summary>
		/// A voice line that starts once, on the first update where the clock has reached its start
		/// time.
		/// </summary>
		class Audio
		{
			SoundEffectInstance instance;
			bool started;
			float startTime;
			string name;
			bool ended;
			IntroStory story;
			public Audio(string name,float time, IntroStory story)
			{
				this.story = story;
				startTime = time;
				this.name = name;
			}

			public void TimeUpdate(float time)
			{
				if (!started && time >= startTime)
				{
					instance = SoundManager.Play(name);
					started = true;
				}
				if (!ended && instance != null)
				{
					// Any state other than Playing counts as ended. This runs HideTexts a single
					// time for this line.
					if (instance.State != SoundState.Playing)
					{
						story.HideTexts();
						ended = true;
					}
				}
			}
		}
		/// <summary>
		/// One scheduled image: a picture, a text panel when a language is given, or a full-screen
		/// black fade when the frame is named black.
		/// </summary>
		class FadeSprite : UIElementBase
		{
			Corners corner;
			float alpha;
			float startTime;
			float fadeMultiplier;
			NewSprite sprite;
			Color color;
			bool hide;
			public bool Text { get; private set; }
			bool draw;
			public FadeSprite(UIElementBase parent, float startTime, string frame, float fadeMultiplier,string language = null, Corners corner = Corners.TopLeft) : base(parent)
			{
				this.startTime = startTime;
				this.corner = corner;
				this.fadeMultiplier = fadeMultiplier;
				if (frame == "black")
				{
					// Black uses the pixel sprite, which HDDrawUnique stretches over the whole
					// screen instead of drawing an Intro frame.
					sprite = new NewSprite("Pixel", "Pixel", int.MaxValue);
					color = Color.Black;
				}
				else
				{
					if (language == null)
					{
						sprite = new NewSprite("Intro", frame, 1);
					}
					else
					{
						sprite = new NewSprite("Intro_" + language, frame, 1);
						Text = true;
					}
					color = Color.White;
				}

				if (startTime == 0)
				{
					alpha = .01f;
				}
			}

			public void HideText()
			{
				if (Text)
				{
					// Only text panels that have started fading in are hidden. Later panels still
					// appear at their own start time.
					if (alpha > 0)
						hide = true;
				}
			}

			public void TimeUpdate(float time)
			{
				// Once hidden, a panel keeps fading out and ignores its schedule, because nothing
				// resets the hide flag.
				if (hide)
				{
					alpha = Math.Max(0, alpha - .02f * fadeMultiplier);
					draw = true;
					return;
				}

				// Alpha grows by 0.02 times the multiplier on each call. At 0.3 a sprite reaches
				// full alpha after about 167 drawn frames.
				if (time >= startTime && time < startTime + 600)
				{
					alpha = Math.Min(1, alpha + .02f * fadeMultiplier);
					draw = true;
				}
				else
				{
					draw = false;
				}
			}

			protected override void Update()
			{

			}

			protected override void HDDrawUnique()
			{
				if (!Root.IsCurrentRootOrOverlay) return;
				if (draw && alpha > 0)
				{
					// SmoothStep eases the linear alpha before it tints the colour.
					sprite.Color = color * MathHelper.SmoothStep(0f, 1f, alpha);
					if (color != Color.Black)
					{
						// This is the inverse of the renderer scale. The corner cases multiply the
						// source size by it to pin the sprite's far edge to the edge of the
						// screen.
						Vector2 scale = Vector2.One / Renderer.Scale;
						sprite.SetScale(scale);
						switch (corner)
						{
							case Corners.TopLeft:
								sprite.SetPosition(new Vector2(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y));
								break;
							case Corners.TopRight:
								sprite.SetPosition(new Vector2(Renderer.ScreenOffset.X + Renderer.ScreenSize.X - sprite.SpriteFrame.SourceSize.X * scale.X, Renderer.ScreenOffset.Y));
								break;
							case Corners.BottomLeft:
								sprite.SetPosition(new Vector2(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y + Renderer.ScreenSize.Y - sprite.SpriteFrame.SourceSize.Y * scale.Y));
								break;
							case Corners.BottomRight:
								sprite.SetPosition(new Vector2(Renderer.ScreenOffset.X + Renderer.ScreenSize.X - sprite.SpriteFrame.SourceSize.X * scale.X, Renderer.ScreenOffset.Y + Renderer.ScreenSize.Y - sprite.SpriteFrame.SourceSize.Y * scale.Y));
								break;
						}
						sprite.Draw();
					}
					else
					{
						sprite.Draw(null, new Rectangle(Renderer.ScreenOffset.X, Renderer.ScreenOffset.Y, Renderer.ScreenSize.X, Renderer.ScreenSize.Y));

					}
				}
			}
		}

	}
}
