/*
 * A pressable token for one of eight indices, mapped to a level so tokens mirror around the
 * center. Indices 0 to 3 give levels 4 down to 1, and indices 4 to 7 give 1 up to 4. Selecting a
 * token fills the two description panels for the current goddesses. Clicking it either removes the
 * matching item from the current bowl or opens that bowl's picker for its level and side. Each
 * update recomputes disabled state, sprite and lift from the bowl's item and the selected element.
 * Availability comes from scanning all items against the player's inventory at this token's
 * rating, and is rescanned whenever the jinx flag changes.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using System;
using System.Linq;

namespace TopDownEditor.NewUI.Screens.GoddessOfferings
{
	class BoonToken : UIElementBase
	{
		public const string GROUP = "UI/GoddessOffering";

		public int Index { get; private set; }

		/// <summary>
		/// E.g. Index 0 gives 4, Index 3 gives 1, Index 4 gives 1 and Index 7 gives 4.
		/// </summary>
		private int BoonOrJinx
		{
			get
			{
				if(Index >= 4)
				{
					return Index - 3;
				}
				return 4 - Index;
			}
		}

		/// <summary>
		/// Ranges 2 to 5, which is the rating compared against the bowl's item.
		/// </summary>
		private int StarRating { get { return BoonOrJinx + 1; } }

		UISprite sprite;

		BoonJinxDescription descriptionLeft, descriptionRight, descriptionLeftPrev, descriptionRightPrev;

		GoddessOfferings goddessOfferings;
		Goddess lastSeenGoddess;

		bool jinx = false;
		bool unavailable;

		StarArc stars;
		UIFeature_Pressable pressable;

		public BoonToken(GoddessOfferings parent, Point offset, int index, BoonJinxDescription descriptionLeft, BoonJinxDescription descriptionRight, BoonJinxDescription descriptionLeftPrev, BoonJinxDescription descriptionRightPrev) : base (parent, new Rectangle(offset.X, offset.Y, 32, 32))
		{
			// Scrolling left or right from a token is routed to the previous or next goddess.
			this.BlockScrolling(Directions.Right, parent.NextGoddess);
			this.BlockScrolling(Directions.Left, parent.PrevGoddess);

			goddessOfferings = parent;

			sprite = (UISprite)new UISprite(this, GROUP, "boon_token").Align(Aligns.center);
			this.descriptionRight = descriptionRight;
			this.descriptionLeft = descriptionLeft;
			this.descriptionLeftPrev = descriptionLeftPrev;
			this.descriptionRightPrev = descriptionRightPrev;

			Index = index;

			pressable = (UIFeature_Pressable)AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Confirm));
			pressable.Clicked += Clicked;

			stars = (StarArc)new StarArc(sprite, StarRating, new Point(0, 2), StarArc.Layout.Arc, 18f).Align(Aligns.center);
		}

		void Clicked()
		{
			if(jinx)
			{
				return;
			}
			if(unavailable)
			{
				PopUpBoxPrefab.PopUpSimpleText("UI_GoddessOfferings_NoItems");
				return;
			}

			var bowl = goddessOfferings.CurrentBowl;

			// Pressing the token whose rating matches the offered item takes the item back instead
			// of reopening the picker.
			if(bowl.ItemBox.HasItem && bowl.ItemBox.UIPickupableObject.PickupableObject.StarRating == StarRating)
			{
				bowl.ItemBox.UnsetItem(false);
				bowl.Shake(1f, ShakeModes.Vertical);
				return;
			}


			// Tokens 4 to 7 mark the right side, which UpdateDisabledness compares to lock the
			// mirrored same-rating token.
			bowl.RightSide = (Index >= 4);
			bowl.SelectItem(BoonOrJinx);
		}

		protected override void DisabledUpdate()
		{
			UpdateDisabledness();
		}

		protected override void Update()
		{
			// Refreshes the panels on first selection, or while selected if the boon goddess
			// changed since the last refresh.
			if(JustSelected || (IsSelfSelected && lastSeenGoddess != GoddessOfferings.GoddessBoon))
			{
				lastSeenGoddess = GoddessOfferings.GoddessBoon;

				// Left-half tokens put the boon on the left panel and the jinx on the right;
				// right-half tokens swap them.
				if(Index < 4)
				{
					descriptionLeft.SetBoon(GoddessOfferings.GoddessBoon, BoonOrJinx, descriptionLeftPrev);
					descriptionRight.SetJinx(GoddessOfferings.GoddessJinx, BoonOrJinx, descriptionRightPrev);
				}
				else
				{
					descriptionRight.SetBoon(GoddessOfferings.GoddessBoon, BoonOrJinx, descriptionRightPrev);
					descriptionLeft.SetJinx(GoddessOfferings.GoddessJinx, BoonOrJinx, descriptionLeftPrev);
				}
			}
			UpdateDisabledness();
		}

		void UpdateDisabledness()
		{
			// With an item in the bowl, only the same-rating token on the bowl's side stays
			// enabled. Its mirror is disabled but keeps its colour, and every other token is
			// disabled and grayed.
			if(goddessOfferings.CurrentBowl.ItemBox.HasItem)
			{
				if(goddessOfferings.CurrentBowl.ItemRating == StarRating)
				{
					if(goddessOfferings.CurrentBowl.RightSide == (Index >= 4))
					{
						Disabled = 0;
					}
					else
					{
						Disabled = DisabledValues.Selection | DisabledValues.Input;
					}

					sprite.SetColor(Color.White);
					stars.LockCustomColor = null;
				}
				else
				{
					Disabled = DisabledValues.Selection | DisabledValues.Input;

					sprite.SetColor(Color.Gray);
					stars.LockCustomColor = Color.Gray;
				}

				// Moves the selection away if this token has just become disabled while selected.
				if(Disabled != 0 && Root.SelectedElement == this)
				{
					Root.SelectItemClosestToCursor();
				}
			}
			else
			{
				Disabled = 0;

				sprite.SetColor(Color.White);
				stars.LockCustomColor = null;
			}

			// Reset each update so the 4-pixel lift below doesn't accumulate.
			Offset.Y = originalOffset.Y;

			if (unavailable)
			{
				if (jinx)
				{
					sprite.SetSprite(GROUP, "jinx_token_unavailable");
				}
				else
				{
					sprite.SetSprite(GROUP, "boon_token_unavailable");
				}
			}
			else if (goddessOfferings.CurrentBowl.ItemRating == StarRating)
			{
				if (jinx)
				{
					sprite.SetSprite(GROUP, "jinx_token_active");
				}
				else
				{
					sprite.SetSprite(GROUP, "boon_token_active");
				}

				Offset.Y -= 4;
			}
			else if (!(Root.SelectedElement is BoonToken))
			{
				sprite.SetSprite(GROUP, "boon_token");
			}
			else
			{
				BoonToken boonToken = Root.SelectedElement as BoonToken;

				// Highlights the mirrored partner of the selected token: 7 - Index pairs 0 with 7
				// and 3 with 4, and never matches the selected token itself.
				if (boonToken != null && Index == 7 - boonToken.Index)
				{
					sprite.SetSprite(GROUP, "jinx_token_highlight");
				}
				else if (Root.SelectedElement == this)
				{
					sprite.SetSprite(GROUP, "boon_token_highlight");
				}
				else
				{
					if (jinx)
					{
						sprite.SetSprite(GROUP, "jinx_token");
					}
					else
					{
						sprite.SetSprite(GROUP, "boon_token");
					}
				}
			}

			// Nudges the sprite down 1 pixel while pressed.
			sprite.Offset.Y = sprite.OriginalOffset.Y + (pressable.State == UIFeature_Pressable.States.Pressed ? 1 : 0);
		}

		public void SetJinx(bool jinx)
		{
			// The sprite and availability scan run only on an actual change.
			if (this.jinx != jinx)
			{
				this.jinx = jinx;

				if(jinx)
				{
					sprite.SetSprite(GROUP, "jinx_token");
				}
				else
				{
					sprite.SetSprite(GROUP, "boon_token");
				}

				RefreshAvailability();
			}
		}

		public void RefreshAvailability()
		{
			// Stays unavailable unless some matching item type has at least one copy at this
			// rating, e.g. with an empty lookup.
			unavailable = true;
			foreach(var item in LootManager.FullItemLookup)
			{
				if( (!jinx && Component_Inventory.MatchesFilter(item.Value, FilterForItems.GODDESS_BOON_LIKE_NEWUI)) ||
					(jinx && Component_Inventory.MatchesFilter(item.Value, FilterForItems.GODDESS_JINX_LIKE_NEWUI)))
				{
					if (GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(item.Key, StarRating) > 0)
					{
						unavailable = false;
						break;
					}
				}
			}

		}
	}
}
