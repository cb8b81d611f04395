/*
 * Runs a timing minigame for haggling over a sale: a hand spins around a dial and the player
 * presses Action1 to stop it inside a green wedge. Open adds a new UI root, and the constructor
 * builds the dial, both parties' names and barter stats, the price display, and the item or animal
 * being sold. Update advances the hand each frame and slowly shrinks the wedge once the hand has
 * made a full turn. After the press, Update waits out a fixed delay before Transaction settles the
 * price and closes the root. The nested Wedge reads the spin state directly to draw the wedge and
 * the hand's motion trail.
 */
using System;
using System.Collections.Generic;
using MonoProtoFramework;
using MonoProtoFramework.NewSprites;
using MonoProtoFramework.NewUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace TopDownEditor.NewUI.Screens
{
	class Barter : UIElementBase
	{
		/// <summary>
		/// Starting price at or above which the wedge is clamped to its 1 degree minimum.
		/// </summary>
		const float PRICE_LIMIT = 50;
		/// <summary>
		/// Widest possible wedge in degrees, and also the gap by which the hand starts beyond the
		/// wedge.
		/// </summary>
		const float MAX_ANGLE = 45;

		const string GROUP = "UI/Barter";

		/// <summary>
		/// NPC barter stat minus the player's; positive values make the hand spin faster and the
		/// wedge shrink faster.
		/// </summary>
		float barterDifference;

		float startAngle;
		float angleRange;
		/// <summary>
		/// Half the shrink is added to the start while the whole is taken from the range, so the
		/// wedge narrows equally from both edges.
		/// </summary>
		float ShrunkStart => startAngle + (shrink / 2);
		float ShrunkRange => angleRange - shrink;

		float angle;
		float angleSpeed;
		/// <summary>
		/// lastAngle and lastLastAngle hold the angle from the previous two frames and set the tail
		/// of the hand's trail.
		/// </summary>
		float lastAngle;
		float lastLastAngle;

		UIFeature_Pressable pressable;

		bool stopped;

		int wins;
		/// <summary>
		/// Degrees removed from the wedge so far; it grows only in Update.
		/// </summary>
		float shrink;
		int losses;
		int stoppedCounter;
		int startingPrice;

		/// <summary>
		/// Total degrees turned since opening; the wedge starts shrinking only after this passes
		/// 360.
		/// </summary>
		float rotationsCounter;



		CustomerOrder order;


		ScriptSim_NPC sim;
		PickupableObject objectToBarter;
		ScriptSim_Animal animalToBarter;
		LemonadeStand lemonadeStand;

		Wedge wedge;
		UISprite face;

		BrassDisplay brass;

		
		public static void Open(ScriptSim_NPC sim, PickupableObject objectToBarter, int startPrice, CustomerOrder order, LemonadeStand lemonadeStand)
		{
			var root = UIManagerBase.Instance.AddNewRoot();
			new Barter(root, sim, objectToBarter, startPrice, order, lemonadeStand);
		}

		Barter(UIElementBase parent, ScriptSim_NPC sim, PickupableObject objectToBarter, int startPrice, CustomerOrder order, LemonadeStand lemonadeStand) : base(parent)
		{
			this.order = order;
			this.sim = sim;
			this.objectToBarter = objectToBarter;
			// An animal is traded only when there is no object and the order names a positive item
			// ID, looked up among permanent sims.
			if (objectToBarter == null && order.ItemID > 0) animalToBarter = SimManager.PermanentSimLookup[order.ItemID] as ScriptSim_Animal;
			this.lemonadeStand = lemonadeStand;


			startingPrice = startPrice;
			barterDifference = sim.GetBarterStat() - GameStatePlayGame.saveData.PlayerData.characterStats.GetPlayerBarter();
			// Wedge width falls as the price rises: a start price of 20 gives (1 - 20/50) * 45 =
			// 27 degrees, while 50 or more clamps to 1.
			angleRange = Math.Max(1, (1.0f - startPrice / PRICE_LIMIT) * MAX_ANGLE);
			startAngle = BaseGame.randgenerator.Next(360);

			// The hand starts 45 degrees past the wedge's far edge, so it begins outside the
			// wedge.
			angle = startAngle + angleRange + MAX_ANGLE;

			face = new UISprite(this, GROUP, "face").Align(Aligns.Center) as UISprite;

			wedge = new Wedge(face, this).Align(Aligns.Center) as Wedge;

			UIElementBase border = new UISprite(face, GROUP, "border", new Point(-1, -42)).Align(Aligns.Center);

			new UISim(border, sim, new Point(4, 92));
			new UISim(border, 0, new Point(105, 92));
			var tf = new UILabel(border, "", new Rectangle(18, 8, 96, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.OOG_TEXT, true, true) { TruncateWithEllipsis = true };
			tf.SetText(sim.DisplayName);
			new NPCStats(border, 18, 24, 96, 18, TextStyleEnum.OOG_TEXT, false, new List<StatType> { StatType.BARTER }, false).SetSim(sim);

			var tf2 = new UILabel(border, "", new Rectangle(18, 40, 55, 16), UILabel.TextHAlignments.Center, UILabel.TextVAlignments.Middle, int.MaxValue, default(UILabel.WriteStyles), TextStyleEnum.OOG_TEXT, true, true) { TruncateWithEllipsis = true };
			tf2.SetText(GameStatePlayGame.player.Name);
			new NPCStats(border, 18, 54, 96, 18, TextStyleEnum.OOG_TEXT, false, new List<StatType> { StatType.BARTER }, false).SetPlayer();


			// Shows the starting price until Update replaces it with the final price.
			brass = new BrassDisplay(face, new Point(128, 0), startBackdrop: BrassDisplay.Backdrops.MainOverlay, center: false, climb: true, zoom: 64, overrideNumber: startingPrice).Align(Aligns.Center) as BrassDisplay;


			UIElementBase holder = new UISprite(brass, "UI/Misc", "itemholder_plain", new Point(-10, -16)).Align(Aligns.Center);
			if (animalToBarter != null)
			{
				new UISprite(holder, animalToBarter.GetDefaultSprite());
			}
			else
			{
				var upo = new UIPickupableObject(holder, objectToBarter, false, false) { DrawQuantity = UIPickupableObject.NumberModes.None }.Align(Aligns.Center) as UIPickupableObject;
				upo.MaximiseStars();
			}
			
			// Action1 presses are polled each frame in Update through this feature's State.
			pressable = AddFeature(new UIFeature_Pressable(this, UIManagerBase.Actions.Action1)) as UIFeature_Pressable;

			BrassDisplay.CreateTopMiddle(Root);

		}



		/// <summary>
		/// Scores the single press that ends the spin: the hand's angle, reduced to 0-359, counts
		/// as a win when it lies in the shrunk wedge. The second test covers a wedge that wraps
		/// past 360; for example, start 350 with range 20 ends at 370, so a hand at 5 still wins
		/// because 5 &lt;= 10.
		/// </summary>
		void Stop()
		{
			stopped = true;

			int a = (int)angle % 360;
			if ((a >= ShrunkStart && a <= ShrunkStart + ShrunkRange) || (a <= ShrunkStart + ShrunkRange - 360))
			{
				wins++;
				face.Shake(1);
			}
			else
			{
				losses++;
				face.Shake(1, ShakeModes.Left);
			}

			// Collapses the trail onto the hand so only the stopped hand is drawn.
			lastAngle = angle;
			lastLastAngle = angle; 
		}

		/// <summary>
		/// With an order, the outcome is only recorded on it as accepted with the end price.
		/// Without one, the NPC is told the barter ended, the player is paid, one matching item at
		/// its star rating leaves the inventory, and a given lemonade stand counts the money when
		/// the setting is on.
		/// </summary>
		void Transaction()
		{
			if (order != null)
			{
				order.Accepted = true;
				order.EndPrice = GetCurrentPrice();
			}
			else
			{
				sim.HandleBarterEnd();
				GameStatePlayGame.player.ChangeBrass(GetCurrentPrice());
				GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(objectToBarter.UniqueID, objectToBarter.StarRating);

				if (Settings.LemonadeStand && lemonadeStand != null)
					lemonadeStand.AddMoneyMade(GetCurrentPrice());
			}

			if (animalToBarter == null) GameStatePlayGame.player.eventsController.Add(EventType.SOLD_ITEM, objectToBarter.UniqueID);

			Manager.RequestCloseRoot();
		}

		/// <summary>
		/// Each win adds, and each loss removes, 20% of the starting price, truncated but never
		/// less than 1, and the result never drops below 0. For example, 20 with one win gives 24,
		/// while 3 with one loss gives 3 - max(1, 0) = 2.
		/// </summary>
		int GetCurrentPrice()
		{
			int p = startingPrice;
			if (wins > 0) p += Math.Max(1, (int)(startingPrice * 0.2) * wins);
			if (losses > 0) 
			{
				p -= Math.Max(1, (int)(startingPrice * 0.2) * losses);
				if (p < 0) p = 0;
			}

			return p;
		}

		/// <summary>
		/// After the press, the counter shows the new price on frame 40 and settles the trade on
		/// frame 150; nothing else runs while stopped, so the press is scored only once.
		/// </summary>
		protected override void Update()
		{
			if (stopped)
			{
				stoppedCounter++;
				if (stoppedCounter == 40) brass.SetBrassOverride(GetCurrentPrice());
				if (stoppedCounter == 150) Transaction();

				return;
			}

			if (pressable.State == UIFeature_Pressable.States.Pressed)
			{
				Stop();
			}
			else
			{
				lastLastAngle = lastAngle;
				lastAngle = angle;

				// Speed ramps by 0.05 per frame up to 0.6.
				angleSpeed = Math.Min(0.6f, angleSpeed += 0.05f);
				float d = barterDifference;
				// A stronger NPC counts 2.5 times as much as a stronger player, and the multiplier
				// never drops below 4. At full speed a difference of 2 gives 0.6 * (8 + 5) = 7.8
				// degrees a frame, while -6 gives 0.6 * 4 = 2.4.
				if (d > 0) d *= 2.5f;

				float r = angleSpeed * Math.Max(4, 8 + d);
				angle += r;
				rotationsCounter += r;
			}

			// Every fifth frame after the first full turn, the wedge loses 0.2 degrees plus 2% of
			// a positive difference, until its range is 8 or less, and the cached wedge image is
			// redrawn.
			if (rotationsCounter > 360 && !stopped && (Root.Frames % 5 == 0) && (ShrunkRange > 8))
			{
				shrink += 0.2f;
				if (barterDifference > 0) shrink += (barterDifference * 0.02f);
				wedge.Render();
			
			}
		}

		


		/// <summary>
		/// Draws the wedge into one 76x76 render target only when Render is called, and redraws the
		/// hand and its trail into a second target each frame. Both targets are static, shared by
		/// every instance, and recreated only when missing or disposed.
		/// </summary>
		class Wedge : UIElementBase
		{

			static RenderTarget2D renderTarget;
			static RenderTarget2D renderTarget2;

			Barter barter;

			NewSprite handSprite;

			public Wedge(UIElementBase parent, Barter barter) : base(parent, new Rectangle(0, 0, 76, 76))
			{
				this.barter = barter;

				if (renderTarget == null || renderTarget.IsDisposed) renderTarget = new RenderTarget2D(Renderer.StaticGraphicsDevice, 76, 76);
				if (renderTarget2 == null || renderTarget2.IsDisposed) renderTarget2 = new RenderTarget2D(Renderer.StaticGraphicsDevice, 76, 76);

				handSprite = new NewSprite(Barter.GROUP, "hand");

				Render();

			}

			public void Render()
			{

				float start = barter.ShrunkStart;
				float range = barter.ShrunkRange;

				NewSprite segment = new NewSprite(Barter.GROUP, "segment");
				NewSprite segmentBorder = new NewSprite(Barter.GROUP, "segment_border");
				segment.SetOrigin(NewSprite.Origins.TopLeft);

				Renderer.StaticGraphicsDevice.SetRenderTarget(renderTarget);
				Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
				Renderer.StaticSpriteBatch.Begin(sortMode: SpriteSortMode.Deferred);


				// The wedge is filled by stamping the segment sprite every half degree around the
				// centre at 38,38, then outlined by a border at each edge.
				for (float a = 0; a < range; a += 0.5f)
					segment.Draw(new Vector2(38, 38), Color.White, MathHelper.ToRadians(start + a), new Vector2(0.5f, 38.0f), pixelAlign: true);

				segmentBorder.Draw(new Vector2(38, 38), Color.DarkGreen, MathHelper.ToRadians(start), new Vector2(1, 38.0f), pixelAlign: true);
				segmentBorder.Draw(new Vector2(38, 38), Color.DarkGreen, MathHelper.ToRadians(start + range), new Vector2(1, 38.0f), pixelAlign: true);

				Renderer.StaticSpriteBatch.End();
				Renderer.StaticGraphicsDevice.SetRenderTarget(null);

			}

			protected override void Update()
			{
				// The trail runs from the angle two frames back up to the current angle, and the
				// loop walks it downward one degree at a time.
				float last = barter.lastLastAngle;
				if (last > barter.angle) last -= 360;

				Renderer.StaticGraphicsDevice.SetRenderTarget(renderTarget2);
				Renderer.StaticGraphicsDevice.Clear(Color.Transparent);
				Renderer.StaticSpriteBatch.Begin(sortMode: SpriteSortMode.Deferred);



				for (float a = barter.angle; a >= last; a--)
				{
					// The current hand is drawn at full alpha, and trail copies fade toward the
					// tail at a quarter of their ratio. For example, with angle 100 and tail 90,
					// the copy at 95 gets 5 / 10 / 4 = 0.125.
					float alpha = Math.Max(1, a - last) / Math.Max(1, barter.angle - last);
					if (a != barter.angle) alpha /= 4;

					handSprite.Draw(new Vector2(38, 38), Color.White * alpha, MathHelper.ToRadians(a), new Vector2(1, 38.0f), pixelAlign: true);

				}

				Renderer.StaticSpriteBatch.End();
				Renderer.StaticGraphicsDevice.SetRenderTarget(null);
			}



			protected override void DrawUnique(BaseGame game, Color color)
			{
				// The wedge is drawn tinted green at half opacity.
				Renderer.StaticSpriteBatch.Draw(renderTarget, ScaledPosition, new Color(50, 240, 50) * 0.5f);
				// Once stopped, the hand blinks: it shows for 3 frames of every 6 unless the root
				// is animating.
				if (!barter.stopped || barter.stoppedCounter % 6 < 3 || Root.Animating)
				{
					Renderer.StaticSpriteBatch.Draw(renderTarget2, ScaledPosition, Color.White);
				}
			}




		}



	}
}
