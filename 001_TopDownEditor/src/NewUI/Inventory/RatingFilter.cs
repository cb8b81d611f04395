/*
 * A five-star rating control sets the star filter on an object grid. The value runs from 0 to 5
 * and changes through clickable star slots, the left and right arrow buttons, or held left and
 * right actions while the control or its parent is selected. Every change goes through Increase or
 * Decrease one star at a time, which animate that star and pass the new value to the grid.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework.NewUI;
using TopDownEditor;

namespace TopDownEditor.NewUI.Inventory
{
	class RatingFilter : UIElementBase
	{
		public const string SpriteGroup = "UI/Inventory/StarBar";

		/// <summary>
		/// Current rating, kept in the range 0 to 5 by Increase and Decrease.
		/// </summary>
		int value;
		UISprite[] starSprites;
		UIFeature_Pressable[] starHovers;
		UIButton left;
		UIButton right;
		UISprite middleSprite;
		UI_ObjectGrid grid;

		public RatingFilter(UIElementBase parent, Point offset, UI_ObjectGrid grid) : base(parent, new Rectangle(offset, new Point(120, 20)), true)
		{
			middleSprite = new UISprite(this, SpriteGroup, "middle", Point.Zero) { HAlign = HAligns.Center }.SetWidth(Offset.Width - 48);

			starSprites = new UISprite[5];
			// Six hover areas for five stars: index 0 sits one slot left of the first star and
			// selects zero stars.
			starHovers = new UIFeature_Pressable[6];

			for (int i = -1; i < 5; i++)
			{
				if (i >= 0)
				{
					new UISprite(this, SpriteGroup, "star_slot", new Point(37 + i * 12, 5));
					starSprites[i] = new UISprite(this, SpriteGroup, "star_icon", new Point(37 + i * 12, 5));
					starSprites[i].Visible = false;
				}

				// Slot x is 37 + i * 12, so the zero-star area starts at 25 and the fifth star at
				// 85.
				UIElementBase hover = new UIEmpty(this, new Rectangle(37 + i * 12, 5, 12, 12));
				starHovers[i + 1] = hover.AddFeature(new UIFeature_Pressable(hover, UIFeature_Pressable.Actions.None, null,
					UIFeature_Pressable.MouseClicks.Left, UIFeature_Pressable.ActiveModes.Showing, false), true) as UIFeature_Pressable;
				new UISprite(hover, SpriteGroup, "star_outline", new Point(0, 0));

				switch (i)
				{
					case -1: starHovers[i + 1].Clicked += Set0; break;
					case 0: starHovers[i + 1].Clicked += Set1; break;
					case 1: starHovers[i + 1].Clicked += Set2; break;
					case 2: starHovers[i + 1].Clicked += Set3; break;
					case 3: starHovers[i + 1].Clicked += Set4; break;
					case 4: starHovers[i + 1].Clicked += Set5; break;
				}
			}

			// One arrow sprite for both buttons, flipped for the left one.
			left = new UIButton(this, Point.Zero, SpriteGroup, "arrow", "arrow", "arrow") { Selectable = false, SpriteEffect = SpriteEffects.FlipHorizontally };
			right = new UIButton(this, Point.Zero, SpriteGroup, "arrow", "arrow", "arrow") { Selectable = false, HAlign = HAligns.Right };

			left.Pressable.HeldFrequency = 10;
			right.Pressable.HeldFrequency = 10;

			left.Activated += Decrease;
			right.Activated += Increase;

			this.grid = grid;

			// Left and right scrolling is blocked here, while Update turns held left and right
			// actions into arrow presses.
			BlockScrolling(Directions.Right, null, true);
			BlockScrolling(Directions.Left, null, true);
		}

		protected override void Update()
		{
			if (IsSelfOrParentSelected)
			{
				if (ActionHeld(Actions.ARight))
					right.OverridePress();

				if (ActionHeld(Actions.ALeft))
					left.OverridePress();
			}

			middleSprite.SetWidth(Offset.Width - 32);

			for (int i = 0; i < starHovers.Length; i++)
			{
				// Shows the hover area's first child, the outline sprite, only while the pointer
				// hovers over it.
				if (starHovers[i].State == UIFeature_Pressable.States.Hover)
					starHovers[i].Element.children[0].Visible = true;
				else
					starHovers[i].Element.children[0].Visible = false;
			}
		}

		private void FilterList()
		{
			// The rating count is cast straight to StarFilters, so the enum's numeric value is the
			// count.
			grid.SetStarFilter((UI_ObjectGrid.StarFilters)value);
		}

		private void Set0() { Set(0); }
		private void Set1() { Set(1); }
		private void Set2() { Set(2); }
		private void Set3() { Set(3); }
		private void Set4() { Set(4); }
		private void Set5() { Set(5); }

		/// <summary>
		/// Steps one star at a time so each star animates and the grid is refiltered at every step;
		/// going from 1 to 4 calls Increase three times, enabling star indices 1, 2 and 3.
		/// </summary>
		private void Set(int stars)
		{
			while (value < stars)
				Increase();
			while (value > stars)
				Decrease();
		}

		private void Decrease()
		{
			if (value <= 0)
				return;

			// The decrement comes first, so going from 3 to 2 hides star index 2, the third star.
			value--;

			DisableStar(value);
			FilterList();
		}
		

		private void Increase()
		{
			if (value >= 5)
				return;

			value++;

			// The star index is value minus one: going from 2 to 3 shows index 2.
			EnableStar(value - 1);
			FilterList();
		}

		private void EnableStar(int i)
		{
			starSprites[i].AnimateIn(AnimationTypes.Incline, 3f * 2, 0.3f, 0f);
		}

		private void DisableStar(int i)
		{
			starSprites[i].AnimateOut(AnimationTypes.Incline, 5f * 2, 0.4f, 0f);
		}
	}
}
