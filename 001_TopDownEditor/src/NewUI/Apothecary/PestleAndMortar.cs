/*
 * Runs the powder-grinding mini-game. Holding the attack action or left mouse button presses the
 * pestle into the mortar, and the stick or mouse circles it; grinding distance builds ballUp until
 * a landing press flattens a lump. Each Update runs grinding, pestle tilt, positioning and pouring
 * in that order, all keyed off the apothecary's mode. When no lumps remain, all dust is gone and
 * the pestle is up, it creates the sachet container and switches to PowderSachet mode. The mortar
 * then slides over, tips and pours, calling the sachet's SetPouring and SetFull.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System.Linq;

namespace TopDownEditor.NewUI.Apothecary
{
	class PestleAndMortar : UIElementBase
	{
		/// <summary>
		/// π/6 radians (30 degrees). At or above this the pestle is drawn with the tilted sprite
		/// and no rotation.
		/// </summary>
		private const float PestleRestAngle = 0.523599f;

		private Apothecary apothecary;

		private bool GrindingMode
		{
			get
			{
				return apothecary.Mode == Apothecary.Modes.PowderGrinding;
			}
		}
		private bool PourMode
		{
			get
			{
				return apothecary.Mode == Apothecary.Modes.PowderSachet;
			}
		}
		private bool CompleteMode
		{
			get
			{
				return apothecary.Mode == Apothecary.Modes.Complete;
			}
		}
		public Point PestlePosition
		{
			get
			{
				return pestle.Position.Location;
			}
		}

		public bool Poured { get; private set; } = false;

		public PestleAndMortar(UIElementBase parent, Point location, Apothecary apothecary, int ingredientsCount) : base(parent, new Rectangle(location, new Point(192)))
		{
			this.apothecary = apothecary;
			mortar = new UISprite(this, "UI_Apothecary", "mortar") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom };
			pestle = new UISprite(this, "UI_Apothecary", "pestle") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom, TutorialFlash = true };
			powderPour = new UISprite(this) { DrawLate = true };
			mainOffset = Offset.Location.ToVector2();
			baseMainOffset = mainOffset;
			pestleRotation = PestleRestAngle;
			UpdatePositions(true);
			// One lump per ingredient plus one; each must reach a full ballUp before a press can
			// flatten it.
			lumpsToFlatten = 1 + ingredientsCount;
		}
		public void AddFront()
		{
			// Parented to the apothecary, not to this element. UpdatePour reads it, so it must
			// exist before PowderSachet mode begins.
			mortarFront = new UISprite(apothecary, "UI_Apothecary", "mortar_front", Offset.Location) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center };
		}

		private bool PestleDown()
		{
			// Outside grinding, the pestle counts as held down so it stays resting in the mortar.
			if(!GrindingMode)
			{
				return true;
			}
			// A press that has started but not landed stays down until it lands.
			if(pestleDown && !pestleFullyDown)
			{
				return true;
			}
			// Presses with the pointer in the top-left 128×64 area leave the pestle up.
			if(MousePosition.X < 128 && MousePosition.Y < 64)
			{
				return false;
			}
			bool pressed = Root.ActionHeld(UIManagerBase.Actions.Attack) || MouseLeftButtonPressed;
			// A new press starts with an upward push of -10; UpdateGrinding adds 3 each frame, so
			// the pestle lifts briefly, then drops until it lands.
			if(pressed && !this.pestleDown)
			{
				pestleAcceleration = -10;
			}
			return pressed;
		}

		private float pestleAcceleration;
		private float bumpOffset;

		private float pestleRotation;
		private int lumpsToFlatten;
		private int frames;
		private int lumpHits;
		private int framesSinceGrindCrunch;
		ApothecaryContainer sachet;
	

		private class Dust : UIElementBase
		{
			UISprite sprite;
			float animation = 0;
			Vector2 velocity;
			Vector2 offset;
			public Dust(UIElementBase parent, Point offset, Vector2 velocity) : base(parent, new Rectangle(offset, Point.Zero))
			{
				sprite = new UISprite(this, "UI_Apothecary", "mortar_cloud") { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Center };
				sprite.Sprite.SliceBordered(7, 4);
				sprite.Sprite.CurrentSliceY = BaseGame.randgenerator.Next(4);
				this.offset = offset.ToVector2();
				this.velocity = velocity;
				// A clear drift to the left faces the puff left; a near-zero drift picks a facing
				// at random.
				if(velocity.X < -0.05f)
				{
					sprite.SpriteEffect = SpriteEffects.FlipHorizontally;
				}
				else if(velocity.X < 0.05f)
				{
					sprite.SpriteEffect = (BaseGame.randgenerator.Next(2) == 0) ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
				}
			}
			protected override void Update()
			{
				offset += velocity;
				Offset.Location = offset.ToPoint();
				// Advancing 0.02 a frame steps through 7 columns and destroys the puff after about
				// 50 frames.
				animation += 0.02f;
				sprite.Sprite.CurrentSliceX = (int)(animation * 7);
				if(animation > 1)
				{
					Destroy();
				}
			}
		}

		SoundEffectInstance pestleGrind;
		float distanceGrinded;
		#region UI Pieces
		private UISprite mortar;
		private UISprite mortarFront;
		private UISprite powderPour;
		private UISprite pestle;

		private float pestleAngle;

		private float pestleVerticalOffset;

		private float mortarBounce;
		private float mortarBounceVelocity;

		private float ballUp;
		#endregion

		#region Positioning
		private Vector2 pestleCircleOffset;

		private Vector2 idealPos;
		#endregion

		#region Extra Stuffs
		private Vector2 mortarVelocity;
		private Vector2 pestleVelocity;
		private Vector2 pestleOffset;

		private Vector2 mainOffset;

		private Vector2 baseMainOffset;
		#endregion

		private bool pestleDown;
		private bool pestleFullyDown;

		private void UpdatePour()
		{
			if(!PourMode)
			{
				return;
			}
			// Once the mortar is within 0.1 of its pour spot, the front piece hides and the tip
			// animation starts.
			if(!Poured && mortarFront.Visible)
			{
				float frontDistance = Vector2.Distance(mainOffset, idealPos);
				if (frontDistance < 0.1f)
				{
					mortarFront.Visible = false;
					mortar.SetAnimation("apothecary_mortar_tip", false);
				}
			}
			// Frame 2 of the tip starts the powder stream. Frame 7 of the stream sets the sachet
			// pouring, and the end of the stream fills it and marks Poured.
			if (mortar.Sprite.AnimationHitFrame(2))
			{
				powderPour.SetAnimation("apothecary_powder", false);
				powderPour.Offset.Location = new Point(-16, 80);
				SoundManager.PlaySound("ApothecaryPowder", 1, 0);
			}
			if (powderPour.Sprite.AnimationHitFrame(7))
			{
				sachet.SetPouring();
			}
			if (mortar.Sprite.AnimationEnded())
			{
				mortar.SetSprite("UI_Apothecary", "mortar");
			}
			if(powderPour.Sprite.AnimationEnded())
			{
				sachet.SetFull();
				powderPour.ClearSprite();
				Poured = true;
				mortarFront.Visible = true;
			}
		}
		private void UpdatePositions(bool snap = false)
		{
			Vector2 idealPestlePos;
			// Before pouring, the mortar heads to X = -baseMainOffset.X and 80 up. Otherwise it
			// rests at (-42, 32), with the pestle shifted right by 16 per radian of tilt, about
			// 8.4 at the rest angle.
			if (PourMode && !Poured)
			{
				idealPos = new Vector2(-baseMainOffset.X, -80);
				idealPestlePos = new Vector2(0, -56);
			}
			else
			{
				idealPos = new Vector2(-42, 32);
				idealPestlePos = Vector2.Zero;
				idealPestlePos += new Vector2(pestleRotation * 16, 0);
			}
			// Snapping is used at construction so the first frame starts in place.
			if(snap)
			{
				mainOffset = idealPos;
				pestleOffset = idealPestlePos;
			}
			else
			{
				mainOffset = VectorMath.VelocityMove(mainOffset, idealPos, ref mortarVelocity, 0.15f, 1, float.MaxValue);
				pestleOffset = VectorMath.VelocityMove(pestleOffset, idealPestlePos, ref pestleVelocity, 0.15f, 1, float.MaxValue);
			}
			pestle.Offset.Location = pestleOffset.ToPoint() + pestleCircleOffset.ToPoint() + new Point(0, (int)pestleVerticalOffset + (int)(-bumpOffset));
			mortar.Offset.Location = mainOffset.ToPoint() + new Point(0, (int)mortarBounce);
			mortar.Sprite.Update(null);
			if (mortarFront != null)
			{
				// Placed in the apothecary's coordinates by adding this element's X, 49 below the
				// mortar, and following the shake.
				mortarFront.Offset.Location = new Point(Offset.X + mortar.Offset.X, mortar.Offset.Y + 55 - 6) + ShakeOffset;
			}
			// Gravity of 0.25 a frame. A landing faster than 1 rebounds at 75% speed; a slower one
			// stops. For example, from -3 the mortar lands on the fifth frame at 1.25 and rebounds
			// at -0.94.
			if(mortarBounce < 0 || mortarBounceVelocity != 0) // Bouncing
			{
				mortarBounceVelocity += 0.25f;
				mortarBounce += mortarBounceVelocity;
				if (mortarBounce >= 0)
				{
					if (mortarBounceVelocity > 1) // Hit the ground
					{
						mortarBounceVelocity *= -0.75f;
						// Landing sounds are held back during the first 10 root frames.
						if(Root.Frames > 10)
						{
							SoundManager.Play("ApothecaryMortarStomp", 0.5f, 0);
						}
					}
					else
					{
						mortarBounceVelocity = 0;
					}
					mortarBounce = 0;
				}
			}
		}

		protected override void Update()
		{
			frames++;
			UpdateGrinding();
			UpdatePestleAngle();
			UpdatePositions();
			UpdatePour();
		}

		private Vector2 TestPos(float distance)
		{
			return VectorMath.Move(pestleAngle, distance);
		}

		private void UpdatePestleAngle()
		{
			// Tilt eases by 0.02 a frame toward 0 while grinding and back to the rest angle
			// otherwise, about 26 frames either way.
			if (!GrindingMode)
			{
				if (pestleRotation < PestleRestAngle)
				{
					pestleRotation += 0.02f;
					if (pestleRotation >= PestleRestAngle)
					{
						pestleRotation = PestleRestAngle;
					}
				}
			}
			if (GrindingMode)
			{
				if (pestleRotation > 0)
				{
					pestleRotation -= 0.02f;
					if (pestleRotation < 0)
					{
						pestleRotation = 0;
					}
				}
			}
			if (pestleRotation < PestleRestAngle)
			{
				pestle.Rotation = pestleRotation;
				pestle.SetSprite("UI_Apothecary", "pestle");
			}
			else
			{
				pestle.Rotation = 0;
				pestle.SetSprite("UI_Apothecary", "pestle_tilt");
			}
		}
		private void CompleteGrinding()
		{
			// The mode check ensures the sachet is created and the mode switched only once.
			if(apothecary.Mode != Apothecary.Modes.Complete && apothecary.Mode != Apothecary.Modes.PowderSachet)
			{
				sachet = new ApothecaryContainer(Root, apothecary);
				apothecary.SetMode(Apothecary.Modes.PowderSachet);
			}
		}
		private void UpdateGrinding()
		{
			pestleDown = PestleDown();

			// Point the mouse aim is measured from, near the mortar's opening.
			Vector2 origin = mortar.Position.Location.ToVector2() + new Vector2(48, -24);
			float distanceAway = 0;

			Vector2 previousPestleOffset = pestleCircleOffset;
			if(GrindingMode)
			{
				// Grinding finishes only when every lump is flattened, no Dust child remains, and
				// the pestle is released.
				if(lumpsToFlatten <= 0)
				{
					bool hasDust = false;
					foreach(UIElementBase child in base.children)
					{
						if (child.GetType() == typeof(Dust))
						{
							hasDust = true;
							break;
						}
					}
					if(!hasDust && !pestleDown)
					{
						CompleteGrinding();
					}
				}
				if (BaseGame.LastUsedController)
				{
					// Stick Y is flipped into screen direction. A full deflection reaches 24
					// units, the same cap applied to the mouse distance.
					pestleAngle = VectorMath.AngleBetween(Vector2.Zero, BaseGame.currentGamePadState.ThumbSticks.Left * new Vector2(1, -1));
					distanceAway = Vector2.Distance(Vector2.Zero, BaseGame.currentGamePadState.ThumbSticks.Left) * 24;
				}
				else
				{
					if(Root.IsCurrentRootOrOverlay)
					{
						pestleAngle = VectorMath.AngleBetween(origin, MousePosition.ToVector2());
						distanceAway = MathHelper.Min(24, Vector2.Distance(origin, MousePosition.ToVector2()));
					}
				}
				// The vertical offset runs from -40 (raised) to 0 (down), so the radius is 100%
				// when raised and shrinks to 85% when pressed down.
				distanceAway *= MathHelper.Lerp(0.85f, 1.0f, pestleVerticalOffset * -0.025f);
			}
			// Y is halved so the circle reads as an ellipse in the mortar's perspective.
			Vector2 deltaPos = VectorMath.Move(pestleAngle, distanceAway) * new Vector2(1, 0.5f);

			// Closes 75% of the gap to the target each frame, which smooths the pestle's circling.
			pestleCircleOffset += ((mortar.Offset.Location.ToVector2() + new Vector2(0, -22) + deltaPos) - pestleCircleOffset) * 0.75f;
			float distanceGrinded = 0;
			framesSinceGrindCrunch++;
			if(pestleDown)
			{
				pestleAcceleration += 3;
				pestleVerticalOffset += pestleAcceleration;
				// The pestle has landed; only the first landing frame of a press bounces the
				// mortar and starts the grind loop.
				if (pestleVerticalOffset >= 0)
				{
					pestleVerticalOffset = 0;
					if (!pestleFullyDown)
					{
						pestleFullyDown = true;
						mortarBounce = -3;
						if(Root.Frames > 10)
						{
							SoundManager.Play("ApothecaryMortarStomp", 1, 0);
							if(GrindingMode)
							{
								pestleGrind = SoundManager.PlayLoopingSound("ApothecaryMortarLoop");
							}
						}
						// A lump is flattened only by a landing made after ballUp has reached 1.
						if(ballUp >= 1)
						{
							FlattenLump();
						}
					}
					// This frame's movement drives the grind loop. Pitch rises from -1 to 0 at 2
					// units of movement, and volume reaches full at 1 unit.
					distanceGrinded = Vector2.Distance(previousPestleOffset, pestleCircleOffset);
					if (pestleGrind != null)
					{
						pestleGrind.Pitch = MathHelper.Clamp(-1f + distanceGrinded * 0.5f, -1f, 0);
						pestleGrind.Volume = MathHelper.Clamp(distanceGrinded, 0, 1);
					}
					if(GrindingMode && lumpsToFlatten > 0)
					{
						this.distanceGrinded += distanceGrinded;
						// Each 10 units ground adds 0.02 to ballUp, so 500 units fill it. Each
						// step below 1 puffs dust, with a crunch and shake at most every 8 frames.
						while(this.distanceGrinded >= 10)
						{
							ballUp += 0.02f;
							this.distanceGrinded -= 10;
							if(ballUp < 1)
							{
								Dust z = new Dust(this, pestle.Offset.Location + new Point(0, -16), new Vector2(0, -0.1f)) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom };
								if(framesSinceGrindCrunch >= 8)
								{
									SoundManager.PlaySound("ApothecaryCrunch", 0.4f, -1 + BaseGame.randgenerator.Next(200) / 100f);
									framesSinceGrindCrunch = 0;
									Shake(0.25f);
								}
							}
						}
					}
					// While the pestle is down, returning here skips the raise logic below.
					return;
				}
			}
			else
			{
				if (pestleGrind != null)
				{
					SoundManager.StopLoopingSound(pestleGrind);
					pestleGrind = null;
				}
				// With the pestle released, it rises halfway toward -40 each frame, and the landed
				// flag resets so the next press can bounce again.
				pestleVerticalOffset += ((pestleDown ? 0 : -40) - pestleVerticalOffset) * 0.5f;
				pestleFullyDown = false;
			}
		}

		private void FlattenLump()
		{
			if(lumpsToFlatten <= 0)
			{
				return;
			}
			// While lumpHits remain, a hit only spends one and puffs 8 dust, without flattening
			// the lump.
			if(lumpHits > 0)
			{
				--lumpHits;
				for(int i = 0; i < 8; i++)
				{
					Dust z = new Dust(this, pestle.Offset.Location + new Point(-8 + BaseGame.randgenerator.Next(16), -16 + BaseGame.randgenerator.Next(16)), new Vector2(-0.1f + BaseGame.randgenerator.Next(20) / 100f, -0.25f - (BaseGame.randgenerator.Next(75) / 100f))) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom };
				}
				mortarBounce = -8;
				return;
			}

			// Flattening a lump shakes the root, puffs 20 wider dust, uses up the lump and resets
			// ballUp for the next one.
			Root.Shake(2);

			mortarBounce = -10;
			SoundManager.PlaySound("ApothecaryCrunch", 1, 0);
			for(int i = 0; i < 20; i++)
			{
				Dust z = new Dust(this, pestle.Offset.Location + new Point(-8 + BaseGame.randgenerator.Next(16), -16 + BaseGame.randgenerator.Next(16)), new Vector2(-0.3f + BaseGame.randgenerator.Next(60) / 100f, -0.25f - (BaseGame.randgenerator.Next(75) / 100f))) { HAlign = UIElementBase.HAligns.Center, VAlign = UIElementBase.VAligns.Bottom };
			}

			--lumpsToFlatten;
			ballUp = 0;
		}
	}
}
