/*
 * Title-screen picker between two characters, each standing on a stump. The constructor places the
 * stumps at the left and right edges, each with a shine animation and a character sprite, and both
 * characters share one PaletteSwapInstance. Left and Right actions select directly, and a mouse
 * click selects whichever half the cursor is over. Each Update works out the hover, applies any
 * click and then redraws. The selected character animates while the other is tinted, a pressed
 * stump drops one pixel, the shines fade in or out, and the stump images swap between on, hover
 * and off.
 */
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TopDownEditor;
using TopDownEditor.NewUI;
using static MonoProtoFramework.NewUI.UIFeature_Pressable;

namespace TopDownEditor.NewUI.Screens.Title
{
	class CharacterSelect : UIElementBase
	{
		public enum Options
		{
			None,
			Left,
			Right
		}

		/// <summary>
		/// Base sprite ids; the selected character cycles through the base id and the three ids
		/// after it.
		/// </summary>
		const int GIRL_SPRITE = 38270;
		const int BOY_SPRITE = 38398;

		int animFrames;

		/// <summary>
		/// Starts as None and changes only through SelectLeft or SelectRight.
		/// </summary>
		public Options Option { get; private set; }

		UISprite stumpLeft, stumpRight;
		UISprite shineLeft, shineRight;
		UISprite characterLeft, characterRight;
		float lerpShineLeft, lerpShineRight;

		UIFeature_Pressable pressableMouse;

		/// <summary>
		/// Both character sprites use this one instance, so changing it recolours both.
		/// </summary>
		public PaletteSwapInstance PaletteSwapInstance;

		public CharacterSelect(UIElementBase parent) : base(parent, new Rectangle(0, 4, parent.Offset.Width - 32, parent.Offset.Height - 48))
		{
			//cursor
			CursorInflate = -8;

			//align
			Align(Aligns.Middle);

			//stumps
			stumpLeft = new UISprite(this, "UI/Title/Stumps", "stump_a_off", Point.Zero).Align(Aligns.MiddleLeft) as UISprite;														
			stumpRight = new UISprite(this, "UI/Title/Stumps", "stump_b_off", Point.Zero).Align(Aligns.MiddleRight) as UISprite;

			//shine
			shineLeft = new UISprite(stumpLeft, "UI/Title/Stumps", "light_1", new Point(-2, -60)).Align(Aligns.TopRight) as UISprite;
			shineLeft.SetAnimation("UI/Title/Stumps", "light", false, null, false);

			shineRight = new UISprite(stumpRight, "UI/Title/Stumps", "light_1", new Point(-2, -60)).Align(Aligns.TopRight) as UISprite;
			shineRight.SetAnimation("UI/Title/Stumps", "light", false, null, false);

			//characters
			characterLeft = new UISprite(stumpLeft, BOY_SPRITE, new Point(-2, -38), SpriteTypes.Expanded).Align(Aligns.Middle) as UISprite;
			characterRight = new UISprite(stumpRight, GIRL_SPRITE, new Point(-1, -38), SpriteTypes.Expanded).Align(Aligns.Middle) as UISprite;

			//palette
			PaletteSwapInstance = new PaletteSwapInstance("Player");
			characterLeft.Sprite.PaletteSwap = PaletteSwapInstance;
			characterRight.Sprite.PaletteSwap = PaletteSwapInstance;

			//click left
			var pressableLeft = AddFeature(new UIFeature_Pressable(this,
				UIManagerBase.Actions.Left, null, MouseClicks.None), true) as UIFeature_Pressable;
			pressableLeft.DownClicked += SelectLeft;

			//click right
			var pressableRight = AddFeature(new UIFeature_Pressable(this,
				UIManagerBase.Actions.Right, null, MouseClicks.None), true) as UIFeature_Pressable;
			pressableRight.DownClicked += SelectRight;

			//mouse
			pressableMouse = AddFeature(new UIFeature_Pressable(this,
				UIManagerBase.Actions.Accept, null, MouseClicks.Left), true) as UIFeature_Pressable;
		}

		protected override void Update()
		{
			//current hover
			Options hover = Options.None;
			// Hover is set only in mouse mode with the pressable out of Idle; keyboard use leaves
			// it None.
			if (Manager.UsingMouse && pressableMouse.State != States.Idle)
			{
				// Example: with a width of 400, x 150 is Left and x 250 is Right.
				if (MousePositionInside.X < Offset.Width / 2) { hover = Options.Left; }
				else { hover = Options.Right; }
			}

			//if clicked
			if (pressableMouse.ClickedThisFrame)
			{
				if (hover == Options.Left) { SelectLeft(); }
				if (hover == Options.Right) { SelectRight(); }
			}

			//anim
			animFrames++;

			//characters
			characterLeft.SetSprite(Option != Options.Left ? BOY_SPRITE : BOY_SPRITE + ((int)(animFrames / 10f)) % 4, SpriteTypes.Expanded);
			characterRight.SetSprite(Option != Options.Right ? GIRL_SPRITE : GIRL_SPRITE + ((int)(animFrames / 10f)) % 4, SpriteTypes.Expanded);
			// Unselected characters are drawn as a solid colour, darker brown under hover and
			// lighter brown otherwise.
			characterLeft.Sprite.SolidColor = Option != Options.Left;
			characterLeft.SetColor(Option != Options.Left ?
												(hover == Options.Left ? new Color(135, 71, 29) : new Color(160, 111, 50)) : Color.White);
			characterRight.Sprite.SolidColor = Option != Options.Right;
			characterRight.SetColor(Option != Options.Right ?
												(hover == Options.Right ? new Color(135, 71, 29) : new Color(160, 111, 50)) : Color.White);

			//stumps
			stumpLeft.Offset.Y = stumpLeft.OriginalOffset.Y + ((hover == Options.Left && pressableMouse.State == States.Downed) ? 1 : 0);
			stumpRight.Offset.Y = stumpRight.OriginalOffset.Y + ((hover == Options.Right && pressableMouse.State == States.Downed) ? 1 : 0);

			//set shine
			lerpShineLeft = MathHelper.Clamp(lerpShineLeft + (Option == Options.Left ? 0.075f : -0.075f), 0, 1);
			lerpShineRight = MathHelper.Clamp(lerpShineRight + (Option == Options.Right ? 0.075f : -0.075f), 0, 1);

			//set frame
			shineLeft.Sprite.Animation.SetFrameLerp(lerpShineLeft, shineLeft.Sprite);
			shineRight.Sprite.Animation.SetFrameLerp(lerpShineRight, shineRight.Sprite);

			//set images
			if (Option == Options.Left)
			{
				stumpLeft.SetSprite("UI/Title/Stumps", "stump_a_on");
			}
			if (Option == Options.Right)
			{
				stumpRight.SetSprite("UI/Title/Stumps", "stump_b_on");
			}
			if (Option != Options.Right)
			{
				stumpRight.SetSprite("UI/Title/Stumps", hover == Options.Right ? "stump_b_hover" : "stump_b_off");
			}
			if (Option != Options.Left)
			{
				stumpLeft.SetSprite("UI/Title/Stumps", hover == Options.Left ? "stump_a_hover" : "stump_a_off");
			}
		}

		private void SelectLeft()
		{
			// Choosing the side that is already selected returns early, so no sound plays and the
			// animation does not restart.
			if (Option == Options.Left) { return; }
			Option = Options.Left;
			animFrames = 0;

			SoundManager.PlaySound("UI_Paper_Slide");
		}

		private void SelectRight()
		{
			if (Option == Options.Right) { return; }
			Option = Options.Right;
			animFrames = 0;

			SoundManager.PlaySound("UI_Paper_Slide");
		}

		protected override void DrawUnique(BaseGame game, Color color)
		{
		}
	}
}
