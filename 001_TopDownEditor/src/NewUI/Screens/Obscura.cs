/*
 * Shows a lantern with the lens sprites the player holds and animates the lens for the opened
 * object sliding into its slot. The lens bobs above the lantern until input tries to close the
 * dialog; ReadyToCloseB then answers Busy and sets slotting, Update drops the lens with growing
 * speed until it reaches its slot, and only once slotted is set does a close attempt get Ready.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using System;

namespace TopDownEditor.NewUI.Screens
{
	internal class Obscura : UIElementBase
	{
		UISprite briar;
		UISprite nog;
		UISprite evergreen;
		UISprite voide;
		UISprite lensToSlot;
		/// <summary>
		/// Slot positions inside the lantern; each lens sprite is centered on its point.
		/// </summary>
		Point briarPos = new Point(67, 130);
		Point nogPos = new Point(36, 161);
		Point evergreenPos = new Point(98, 161);
		Point voidePos = new Point(67, 192);
		Point targetPos;
		UIElementBase lantern;
		bool slotting;
		bool slotted;
		float dropY;
		float dropVelocity;
		public static void Open(PickupableObject obj)
		{
			UIRoot root = UIManagerBase.Instance.AddNewRoot(false, true, true);
			root.CloseOnAnyInput();
			new Obscura(root, obj).Align(Aligns.Center);
		}
		private Obscura(UIElementBase parent, PickupableObject obj) : base(parent, new Rectangle(0, 0, 0, 0), false)
		{
			lantern = new UISprite(this, "UI/Obscura", "lantern", new Point(0, 16)).Align(Aligns.Center);
			Component_Inventory inventory = GameStatePlayGame.player.Inventory;
			if (inventory.ContainsItemOfID(834))
			{
				briar = new UISprite(lantern, "UI/Obscura", "briar", briarPos);
				briar.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			}
			if (inventory.ContainsItemOfID(835))
			{
				nog = new UISprite(lantern, "UI/Obscura", "nog", nogPos);
				nog.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			}
			if (inventory.ContainsItemOfID(836))
			{
				evergreen = new UISprite(lantern, "UI/Obscura", "evergreen", evergreenPos);
				evergreen.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			}
			if (inventory.ContainsItemOfID(998))
			{
				voide = new UISprite(lantern, "UI/Obscura", "voide", voidePos);
				voide.Sprite.SetOrigin(NewSprite.Origins.MiddleCenter);
			}
			// Picks the lens and slot from the object's UniqueID; the lens then starts 32 pixels
			// above the lantern's top.
			if (obj.UniqueID == 440)
			{
				lensToSlot = briar;
				targetPos = briarPos;
			}
			else if (obj.UniqueID == 836)
			{
				lensToSlot = evergreen;
				targetPos = evergreenPos;
			}
			else if (obj.UniqueID == 835)
			{
				lensToSlot = nog;
				targetPos = nogPos;
			}
			else if (obj.UniqueID == 998)
			{
				lensToSlot = voide;
				targetPos = voidePos;
			}

			lensToSlot.Offset.Y = -32;
			dropY = lensToSlot.Offset.Y;
		}
		protected override void Update()
		{
			if (slotting)
			{
				// Speed grows by 0.3 per update, so from -32 the lens reaches a slot at Y 130
				// after 33 updates, since -32 + 0.15 * 33 * 34 is about 136.
				dropVelocity += .3f;
				dropY += dropVelocity;
				if (dropY >= targetPos.Y)
				{
					dropY = targetPos.Y;
					// Clamped at the slot, the bounce, sound and story line run once, guarded by
					// slotted.
					if (!slotted)
					{
						slotted = true;
						lantern.Bounce(new Vector2(0, 1), 2f);
						SoundManager.Play("UI_Obscura_Slot");
						if (GameStatePlayGame.IsCurrentMap(LevelLookup.Druidas_Cross) && GameStatePlayGame.CURRENT_YEAR == 1)
						{
							GameStatePlayGame.player.TalkToPlayer(SimManager.PermanentSimLookup[42], "TwigLensFitted", true, false, true, false, DialogueBox.Colors.Story);
						}
					}
				}
				lensToSlot.Offset.Y = (int)dropY;
			}
			else
			{
				// Before the drop, the lens bobs up to 2 pixels either way around dropY.
				lensToSlot.Offset.Y = (int)dropY + (int)Math.Round(Math.Sin(Root.Frames / 10f) * 2);
			}
		}
		protected override CloseStates ReadyToCloseB()
		{
			if (!slotted)
			{
				// The drop sound plays on the first close attempt only.
				if (!slotting)
				{
					SoundManager.Play("UI_Obscura_Drop");
				}
				slotting = true;
				return CloseStates.Busy;
			}
			return CloseStates.Ready;
		}
	}
}
