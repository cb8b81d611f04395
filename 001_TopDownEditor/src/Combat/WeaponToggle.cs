/*
 * Shows two weapon slots and animates the swap between them. toggle selects slot B when true, and
 * each Update moves lerp by 0.1 toward 1 or 0; once lerp passes the middle, the matching backing
 * is brought to the top and enabled. Clicks and the ToggleWeapon input both call Toggle, which
 * acts only while the player is idle. SetItems resets the pair with slot A on top. A swap toward
 * an empty slot is turned back before it reaches the middle.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using TopDownEditor.NewUI;

namespace TopDownEditor.Combat
{
	internal class WeaponToggle : UIElementBase
	{
		private const float LowLimit = 0.2f;

		private const float HighLimit = 0.8f;

		private Combat combat;

		private float lerp;

		private float changeWeapon;

		private bool toggle;

		private bool rightOnTop;

		private UIPickupableObject weaponA;

		private UIPickupableObject weaponB;

		private UISprite backingA;

		private UISprite backingB;

		/// <summary>
		/// True for 20 updates after a toggle, as changeWeapon falls from 1 by 0.05 on each update.
		/// </summary>
		public bool Toggling
		{
			get
			{
				return this.changeWeapon > 0f;
			}
		}

		public PickupableObject EquippedWeapon
		{
			get
			{
				if (!this.toggle)
				{
					return this.weaponA.PickupableObject;
				}
				return this.weaponB.PickupableObject;
			}
		}

		/// <summary>
		/// Returns slot B's object when slot A's UniqueID is negative, so this getter yields a
		/// weapon whenever either slot has one; WeaponB mirrors this.
		/// </summary>
		public PickupableObject WeaponA
		{
			get
			{
				if (this.weaponA.PickupableObject.UniqueID < 0)
				{
					return this.weaponB.PickupableObject;
				}
				return this.weaponA.PickupableObject;
			}
		}

		public PickupableObject WeaponB
		{
			get
			{
				if (this.weaponB.PickupableObject.UniqueID < 0)
				{
					return this.weaponA.PickupableObject;
				}
				return this.weaponB.PickupableObject;
			}
		}

		/// <summary>
		/// The bounds are 96 by 48, centred on offset.
		/// </summary>
		public WeaponToggle(UIElementBase parent, Point offset, Combat combat) : base(parent, new Rectangle(offset.X - 48, offset.Y - 24, 96, 48), false)
		{
			this.combat = combat;
			this.backingA = new UISprite(this, "Combat/UI", "weapontoggle", Point.Zero).Align(UIElementBase.Aligns.BottomRight) as UISprite;
			this.backingA.Sprite.Slice(4, 1);
			this.backingB = new UISprite(this, "Combat/UI", "weapontoggle", Point.Zero).Align(UIElementBase.Aligns.BottomRight) as UISprite;
			this.backingB.Sprite.Slice(4, 1);
			this.weaponA = new UIPickupableObject(this.backingA, new PickupableObject(), UIPickupableObject.Features.None, null, new Point(-3), false)
			{
				DrawQuantity = UIPickupableObject.NumberModes.None,
				DrawStars = false
			};
			this.weaponB = new UIPickupableObject(this.backingB, new PickupableObject(), UIPickupableObject.Features.None, null, new Point(-3), false)
			{
				DrawQuantity = UIPickupableObject.NumberModes.None,
				DrawStars = false
			};
			this.SetItems(null, null);
			UIFeature_Pressable feature_Pressable = base.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.LeftMouse, null, UIFeature_Pressable.MouseClicks.LeftClick, UIFeature_Pressable.ActiveModes.Active, false, null, false, null), true) as UIFeature_Pressable;
			feature_Pressable.Clicked += new Action(this.Toggle);
		}

		public void SetItems(PickupableObject a, PickupableObject b)
		{
			// A missing weapon A sets toggle, so B is selected.
			this.toggle = false;
			if (a == null)
			{
				this.weaponA.PickupableObject = new PickupableObject();
				this.weaponA.Disabled = UIElementBase.DisabledValues.Empty;
				this.toggle = true;
			}
			else
			{
				this.weaponA.PickupableObject = a;
				this.weaponA.Disabled = UIElementBase.DisabledValues.None;
			}
			if (b == null)
			{
				this.weaponB.PickupableObject = new PickupableObject();
				this.weaponB.Disabled = UIElementBase.DisabledValues.Empty;
			}
			else
			{
				this.weaponB.PickupableObject = b;
				this.weaponB.Disabled = UIElementBase.DisabledValues.None;
			}
			this.lerp = 0f;
			base.BringChildToTop(this.backingA);
			// These lines run last, so A ends enabled and B ends parent-disabled whatever was
			// passed in.
			this.weaponA.Disabled = UIElementBase.DisabledValues.None;
			this.weaponB.Disabled = UIElementBase.DisabledValues.ParentDisabled;
		}

		public void Toggle()
		{
			if (this.combat.Player.State == Character.States.Idle)
			{
				this.toggle = !this.toggle;
				this.changeWeapon = 1f;
				SoundManager.PlaySound("Combat_Sword_Switch", 1f, 0f, false, 0);
			}
		}

		protected override void Update()
		{
			if (Input.JustDown(Input.CombatActions.ToggleWeapon))
			{
				this.Toggle();
			}
			// Clamped to 0..1, so a full swing takes ten updates.
			this.lerp = MathHelper.Clamp(this.lerp + (this.toggle ? 0.1f : -0.1f), 0f, 1f);
			if (!this.rightOnTop && this.lerp > 0.2f)
			{
				// An empty B (UniqueID zero or below) clears toggle once lerp passes 0.2, so lerp
				// swings back before reaching 0.5 and A stays on top.
				if (this.weaponB.PickupableObject.UniqueID <= 0)
				{
					this.toggle = false;
				}
				else if (this.lerp > 0.5f)
				{
					base.BringChildToTop(this.backingB);
					this.weaponA.Disabled = UIElementBase.DisabledValues.ParentDisabled;
					this.weaponB.Disabled = UIElementBase.DisabledValues.None;
					this.rightOnTop = true;
				}
			}
			// In the reverse case an empty A sets toggle again, so lerp climbs back and B stays on
			// top.
			if (this.rightOnTop && this.lerp < 0.8f)
			{
				if (this.weaponA.PickupableObject.UniqueID <= 0)
				{
					this.toggle = true;
				}
				else if (this.lerp < 0.5f)
				{
					base.BringChildToTop(this.backingA);
					this.weaponA.Disabled = UIElementBase.DisabledValues.None;
					this.weaponB.Disabled = UIElementBase.DisabledValues.ParentDisabled;
					this.rightOnTop = false;
				}
			}
			this.changeWeapon = Math.Max(this.changeWeapon - 0.05f, 0f);
			this.backingA.SpriteEffect = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;
			// Sine offsets spread the slots apart mid-swap: at lerp 0 they sit at -11 and +11, at
			// 0.5 at -19 and +19, and at 1 back at about -11 and +11.
			this.backingA.Offset.X = (int)(Math.Sin(this.lerp * -MathHelper.Pi) * 8.0) - 11;
			this.backingB.Offset.X = (int)(Math.Sin(this.lerp * MathHelper.Pi) * 8.0) + 11;
			// A shows frame 3 while lerp is at most 0.5, then its frame falls toward 0 at lerp 1,
			// and B mirrors this. At lerp 0.75, sliceA is 0.5, giving frame 1, while B stays on
			// frame 3.
			float sliceA = Math.Min((1f - this.lerp) * 2f, 1f);
			float sliceB = Math.Min(this.lerp * 2f, 1f);
			this.backingA.Sprite.CurrentSliceX = (int)(3f * sliceA);
			this.backingB.Sprite.CurrentSliceX = (int)(3f * sliceB);
		}
	}
}
