/*
 * A loadout slot that shows an assigned animal and opens PetWhistle when clicked. Unlocked slots
 * get a click handler and a hidden UISim; locked slots get neither, so Set has no effect on them.
 * Set assigns an animal and clears it from any other slot in the shared list, which keeps each
 * animal in one slot. Update refreshes the pressed offset, the sprite and the info sheet text.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI;
using TopDownEditor.NewUI.Inventory;
using TopDownEditor.NewUI.Screens;

namespace TopDownEditor.Combat.UI
{
	internal class PetSelector : UIElementBase
	{
		private UISprite slice;

		private UIFeature_Pressable pressable;

		private UISim sim;

		/// <summary>
		/// Shared list of sibling selectors that Set scans to move an animal out of any other slot.
		/// </summary>
		private List<PetSelector> list;

		private string title;

		private string description;

		private bool unlocked;

		private InfoSheets info;

		public ScriptSim_Animal Animal
		{
			get;
			private set;
		}

		public PetSelector(UIElementBase parent, Point offset, bool unlocked, List<PetSelector> list, InfoSheets info) : base(parent, new Rectangle(offset, new Point(33, 32)), true)
		{
			this.list = list;
			this.info = info;
			this.unlocked = unlocked;
			this.slice = new UISprite(this, "Combat/UI/Loadout", unlocked ? "petselector" : "petselector_locked", new Point(0, 0));
			if (unlocked)
			{
				this.pressable = (base.AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.LeftMouse | UIManagerBase.Actions.Hover, null, UIFeature_Pressable.MouseClicks.LeftClick, UIFeature_Pressable.ActiveModes.Active, false, null, false, null), true) as UIFeature_Pressable);
				this.pressable.Clicked += new Action(this.Select);
				this.sim = (new UISim(this.slice, null, Point.Zero, UISim.Types.FullSprite).Align(UIElementBase.Aligns.BottomRight) as UISim);
				this.sim.Visible = false;
			}
		}

		protected override void Update()
		{
			if (this.pressable != null)
			{
				// Shifts the sprite down one pixel while the slot is pressed.
				this.slice.Offset.Y = ((this.pressable.State == UIFeature_Pressable.States.Pressed) ? 1 : 0);
			}
			if (base.IsSelfSelected)
			{
				// Pushes this slot's title and description into the info sheet while the slot is
				// selected.
				this.info.Set(this.title, this.description);
			}
			if (this.unlocked)
			{
				this.slice.SetSprite("Combat/UI/Loadout", (this.Animal == null) ? "petselector_unselected" : "petselector");
			}
		}

		private void Select()
		{
			PetWhistle.Open(null, this);
		}

		/// <summary>
		/// A null animal empties the slot. Animal is set through an as cast, so a sim that is not a
		/// ScriptSim_Animal is drawn but leaves Animal null.
		/// </summary>
		public void Set(ScriptSimBase animal, string title, string description)
		{
			if (this.sim != null)
			{
				if (animal != null)
				{
					using (List<PetSelector>.Enumerator enumerator = this.list.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							PetSelector otherSelector = enumerator.Current;
							if (otherSelector.Animal == animal)
							{
								// Clearing passes null, so the nested Set call does not scan the
								// list again.
								otherSelector.Set(null, "", "");
								otherSelector.Shake(1f, UIElementBase.ShakeModes.TwoDirection);
							}
						}
					}
					this.sim.SetSim(animal, NewSprite.Origins.BottomCenter, null);
					base.Shake(1f, UIElementBase.ShakeModes.OneDirection);
				}
				this.sim.Visible = (animal != null);
				this.Animal = (animal as ScriptSim_Animal);
				this.title = title;
				this.description = description;
			}
		}
	}
}
