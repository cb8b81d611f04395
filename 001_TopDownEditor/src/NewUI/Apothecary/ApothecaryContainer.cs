/*
 * Animates the container that receives a finished apothecary mix. It picks its sprites from the
 * station and the mix's cure quality, then eases itself each frame toward a resting point set by
 * the station. At the Powder station the pestle-and-mortar calls SetPouring and SetFull as the
 * powder flows. At the Potion station the container calls SetFull itself once it comes within 8
 * units of its target, and a Cream container is already full when constructed. Completion is
 * reported to the apothecary either straight from SetFull or from Update once a shown lid has
 * finished animating.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
	class ApothecaryContainer : UIElementBase
	{
		/// <summary>
		/// At the Powder station, Pouring pushes the container down and Full lifts it, through the
		/// weigh-down offset in Update.
		/// </summary>
		enum Modes { None, Pouring, Full }

		ApothecaryContainer.Modes mode = ApothecaryContainer.Modes.None;

		private Apothecary apothecary;
		private PestleAndMortar mortar;
		private PotionBoiler potionBoiler;

		private Vector2 position;
		private Vector2 velocity;
		private UISprite sprite;
		private UISprite spriteFront;
		private UISprite spriteLidOpen;
		private UISprite spriteLidShadow;
		private UISprite spriteLid;
		private static readonly string SpriteGroup = "UI_Apothecary/Containers";

		/// <summary>
		/// Read once at construction; it picks the sprite names, which lid sprites exist and which
		/// fanfare sound plays.
		/// </summary>
		private ApothResult quality;
		/// <summary>
		/// Extra offset used only at the Powder station. It eases toward +18 while pouring and -32
		/// when full, and is added to the target position.
		/// </summary>
		private Vector2 weighDownAmount;
		private Vector2 weighDownVelocity;

		public bool Full { get; private set; } = false;

		public ApothecaryContainer(UIElementBase parent, Apothecary apothecary, int x = 320) : base(parent, new Rectangle(apothecary.Position.X, 320 + apothecary.Position.Y, 128, 128))
		{
			this.apothecary = apothecary;
			// Takes the first mortar or boiler found among the root's elements; the loop stops at
			// the first match of either type.
			foreach(UIElementBase element in Root.AllElements)
			{
				if (element is PestleAndMortar)
				{
					mortar = element as PestleAndMortar;
					break;
				}
				else if (element is PotionBoiler)
				{
					potionBoiler = element as PotionBoiler;
					break;
				}
			}
			VAlign = VAligns.Center;
			HAlign = HAligns.Center;
			quality = apothecary.GetResultMix().cureQuality;
			// Builds the sprite prefix from station and quality. For example, Potion with
			// BrandedCure gives "bottle_branded", so "bottle_branded_back" and
			// "bottle_branded_front". FailedCure replaces the station name with "slopbucket", and
			// any other unlisted quality gives "partial".
			string type;
			switch (apothecary.Station)
			{
				case Stations.Cream:
					type = "pot";
					position.Y = 0;
					break;
				case Stations.Potion:
					type = "bottle";
					break;
				default:
					type = "sachet";
					position.Y = 320;
					break;
			}
			switch(quality)
			{
				case ApothResult.BrandedCure:
					type += "_branded";
					break;
				case ApothResult.OffBrandCure:
					type += "_offbrand";
					break;
				case ApothResult.FailedCure:
					type = "slopbucket";
					break;
				default:
					type = "partial";
					break;
			}
			sprite = new UISprite(this, SpriteGroup, type + "_back") {HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center };
			spriteFront = new UISprite(this, SpriteGroup, type + "_front") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center, DrawLate = true };
			
			// Only a Powder container with a branded or off-brand cure gets an open lid and a lid
			// shadow. SetFull checks the open lid, so every other case completes the mini-game on
			// SetFull without animating a lid.
			if (apothecary.Station == Stations.Powder)
			{
				if (quality != ApothResult.FailedCure && quality != ApothResult.PartialCure)
				{
					spriteLidOpen = new UISprite(this, SpriteGroup, type + "_lid_open", new Point(0, -48)) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center };
					spriteLidShadow = new UISprite(this, SpriteGroup, type + "_lid_shadow") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center, Visible = false };
				}
			}
			if(quality != ApothResult.FailedCure)
			{
				spriteLid = new UISprite(this, SpriteGroup, type + "_lid") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center, Visible = false, DrawLate = true };
			}
			// Cream starts full. The lid is lifted 4 pixels, and SetFull then finds no open lid,
			// so it plays the fanfare and completes at once.
			if(apothecary.Station == Stations.Cream)
			{
				if (spriteLid != null)
				{
					spriteLid.Offset.Y -= 4;
				}
				SetFull();
			}
		}

		public void SetPouring()
		{
			mode = ApothecaryContainer.Modes.Pouring;
		}

		public void SetFull()
		{
			mode = ApothecaryContainer.Modes.Full;
			// Without an open-lid sprite there is no lid to drop, so the fanfare plays and the
			// apothecary is told immediately.
			if(spriteLidOpen == null)
			{
				PlayFanfare();
				apothecary.CompleteMiniGame();
				return;
			}
			spriteLidOpen.Visible = false;
			// The closed lid animates in with settings that depend on the station, and the fanfare
			// plays as the animation's callback.
			switch(apothecary.Station)
			{
				case Stations.Cream:
					spriteLid.AnimateIn(AnimationTypes.Fall, 1, 4, 0, false, PlayFanfare);
					break;
				case Stations.Potion:
					spriteLid.AnimateIn(AnimationTypes.Fall, 2, 2, 0, false, PlayFanfare);
					break;
				default:
					spriteLid.AnimateIn(AnimationTypes.Drop, 1, 0.5f, 0, false, PlayFanfare);
					break;
			}
		}
		void PlayFanfare()
		{
			if(quality == ApothResult.FailedCure)
			{
				SoundManager.Play("UI_BigDecline");
			}
			else
			{
				SoundManager.Play("UI_FirstPickup");
			}
		}
		protected override void Update()
		{
			// Target for this frame; any case below that sets nothing leaves it at zero.
			Vector2 idealPos = Vector2.Zero;
			switch (apothecary.Station)
			{
				case Stations.Cream:
					idealPos = new Vector2(0, -48);
					break;
				case Stations.Potion:
					if (apothecary.Mode == Apothecary.Modes.PotionPouring)
					{
						// While pouring, the bottle sits at a fixed offset from the boiler: 243 to
						// the left and 96 up.
						idealPos = potionBoiler.Position.Location.ToVector2() + new Vector2(240 * -1 - 3, -64 - 32);
					}
					else if(apothecary.Mode == Apothecary.Modes.Complete)
					{
						idealPos = new Vector2(0, -56);
						// Branded and off-brand bottles rest 20 lower, at -36 instead of -56.
						if(quality == ApothResult.BrandedCure || quality == ApothResult.OffBrandCure)
						{
							idealPos.Y += 20;
						}
						// The mode check makes SetFull run only once, the first frame the bottle
						// is within 8 units of its resting point.
						if(mode != Modes.Full && Vector2.Distance(idealPos, position) < 8)
						{
							SetFull();
						}
					}
					break;
				case Stations.Powder:
					// Eases the weigh-down offset toward 18 while pouring, -32 when full, and 0
					// otherwise.
					weighDownAmount = VectorMath.VelocityMove(weighDownAmount, new Vector2(0, mode == Modes.Pouring ? 18 : (mode == Modes.Full) ? -32 : 0), ref weighDownVelocity, 0.1f, 1, float.MaxValue);
					idealPos = new Vector2(0, 44);
					// The resting Y works out to 44 - 68 = -24, before the weigh-down offset is
					// added.
					idealPos.Y += -64 - 4;
					break;
			}

			// Eases toward the target with a carried velocity; the result is written into Offset
			// as whole pixels.
			position = VectorMath.VelocityMove(position, idealPos + weighDownAmount, ref velocity, 0.2f, 1, float.MaxValue);
			Offset.Location = position.ToPoint();

			// Runs once the lid is showing and its animation has ended. When a shadow exists,
			// showing it serves as the done flag, so completion is reported on that first frame
			// only.
			if (spriteLid != null && spriteLid.Visible && !spriteLid.Animating)
			{
				if(spriteLidShadow == null || !spriteLidShadow.Visible)
				{
					if (spriteLidShadow != null)
					{
						spriteLidShadow.Visible = true;
					}
					apothecary.CompleteMiniGame();
				}
			}
		}
	}
}
