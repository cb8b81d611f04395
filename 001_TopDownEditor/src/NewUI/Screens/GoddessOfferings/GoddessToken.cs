/*
 * One of three clickable goddess portraits that orbit on a vertical circle in the offerings
 * screen. Each frame, a token reads its owner's FinalRotation to set its height, brightness and
 * draw order. A click on a token resting above or below its original offset asks the owner to step
 * to the next or previous goddess.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	internal class GoddessToken : UIElementBase
	{
		public GoddessToken(GoddessOfferings parent, Point offset, int index) : base(parent, new Rectangle(offset.X, offset.Y, 56, 58), false)
		{
			this.index = index;
			this.goddessOffering = parent;
			this.sprite = (new UISprite(this, "UI/GoddessOffering", "goddess_druida").Align(UIElementBase.Aligns.Centre) as UISprite);
			// Index picks the pair in reverse, so index 0 uses GODDESS_PAIRS[2] and index 2 uses
			// GODDESS_PAIRS[0]. A token placed left of centre takes the pair's Key; otherwise it
			// takes the Value.
			this.SetGoddess((offset.X < 0) ? GoddessOfferings.GODDESS_PAIRS[2 - index].Key : GoddessOfferings.GODDESS_PAIRS[2 - index].Value);
			this.pressable = (base.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Pause, default(Buttons?), UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.None, false, null, false, null), true) as UIFeature_Pressable);
			this.pressable.Clicked += new Action(this.Clicked);
		}

		private void Clicked()
		{
			// The goddesses already chosen as boon or jinx ignore clicks.
			if (GoddessOfferings.GoddessBoon == this.goddess || GoddessOfferings.GoddessJinx == this.goddess)
			{
				return;
			}
			// A token whose offset equals its original offset does nothing when clicked.
			if (this.Offset.Y < this.originalOffset.Y)
			{
				this.goddessOffering.NextGoddess();
			}
			if (this.Offset.Y > this.originalOffset.Y)
			{
				this.goddessOffering.PrevGoddess();
			}
		}

		/// <summary>
		/// A goddess not listed below is still stored, but the previous sprite is kept.
		/// </summary>
		public void SetGoddess(Goddess goddess)
		{
			this.goddess = goddess;
			switch (goddess)
			{
			case Goddess.Aurore:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_aurore");
				return;
			case Goddess.Druida:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_druida");
				return;
			case Goddess.Freyl:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_freyl");
				return;
			case Goddess.Hyalis:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_hyalis");
				return;
			case Goddess.Morvenna:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_morvenna");
				return;
			case Goddess.Naida:
				this.sprite.SetSprite("UI/GoddessOffering", "goddess_naida");
				break;
			default:
				return;
			}
		}

		protected override void Update()
		{
			// Adding index spaces the three tokens a third of a turn apart. Example: FinalRotation
			// 0 with index 2 gives phase 2π, so yOffset is 0 and depth is 1, making it the front
			// token. Index 0 gives phase 2π/3, so yOffset is about 29 and depth is -0.5, placing
			// it behind.
			float phase = (this.goddessOffering.FinalRotation + this.index + 1f) / 3f * MathHelper.TwoPi;
			float yOffset = (float)Math.Sin(phase) * 34f;
			float depth = (float)Math.Cos(phase);
			// Only after the root has run more than one frame is a token brought to the top, once,
			// when it swings to the front. The top flag is cleared while the token is behind, so
			// the next pass raises it again.
			if (base.Root.Frames > 1)
			{
				if (depth > 0f)
				{
					if (!this.top)
					{
						base.Parent.BringChildToTop(this);
						this.top = true;
					}
				}
				else
				{
					this.top = false;
				}
			}
			this.sprite.SetColor(Color.Lerp(Color.Gray, Color.White, depth));
			// A pushed token sinks 2 pixels as feedback, unless it is near the front with a depth
			// of 0.8 or more.
			if (this.pressable.State == UIFeature_Pressable.States.Pushed && depth < 0.8f)
			{
				this.Offset.Y = (int)Math.Round(yOffset + 2f);
				return;
			}
			this.Offset.Y = (int)Math.Round(yOffset);
		}

		private const string GROUP = "UI/GoddessOffering";

		private Goddess goddess;

		private UISprite sprite;

		private GoddessOfferings goddessOffering;

		private int index;

		private bool top;

		private UIFeature_Pressable pressable;
	}
}
