/*
 * A milling screen where pressing one of five star-rated wheat slots takes a grain from the
 * inventory and sends a copy flying onto a spinning stone. Each Update moves the flyers along an
 * arc and stacks landed grain under the stone. A timer driven by wind speed strips one star at a
 * time from the oldest grain, and each star becomes a flour item that flies to the flour holder
 * and enters the inventory when it lands. Closing stops the looping grind sound and gives back
 * grain still on the stone or in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using TopDownEditor.NewUI.Inventory;

namespace TopDownEditor.NewUI.Screens
{
    class Windmill : UIElementBase
    {
        public static void Open()
        {
            new Windmill(UIManagerBase.Instance.AddNewRoot());
        }

        struct FlyingObject
        {
            public UIPickupableObject Obj;
            public float Time;
            public UIElementBase Destination;
            public Vector2 From;
        }
        List<FlyingObject> flyers;
        private Grinder grinder;
        UI_ObjectGrid grid;

        private List<PickupableObject> wheatList;

        private List<UIPickupableObject> centralWheat;

        private UIElementBase centralHolder;

        private UIElementBase flourHolder;
        UIPickupableObject flour;

        MonoProtoFramework.SoundManager.TrackedSound sound;

        private Windmill(UIElementBase parent) : base(parent)
        {
            // the grinder
            grinder = new Grinder(this, new Point(32, 0)).Align(Aligns.Center) as Grinder;
            // the list of wheat in the inventory available to be ground
            wheatList = new List<PickupableObject>(5);
            // Builds one entry per rating from 1 to 5, each counted from the inventory by item id
            // and that rating.
            for (int i = 1; i <= 5; i++)
                wheatList.Add(new PickupableObject(ItemLookup.Wheat) { StarRating = i, Count = GameStatePlayGame.player.Inventory.GetItemIDCountAtRating(14, i) });
            // Pressing a grid item calls TransferToGrinder for that item.
            grid = new UI_ObjectGrid(this, new Point(32, 0), new Point(5, 1), itemFeature: UIPickupableObject.Features.Pressable, itemAction: TransferToGrinder, contents: wheatList).Align(Aligns.Right) as UI_ObjectGrid;
            flyers = new List<FlyingObject>(4);

            centralHolder = new UISprite(grinder, "UI/Misc", "itemholder_plain").Align(Aligns.Center);
            centralWheat = new List<UIPickupableObject>(8);

            flourHolder = new UISprite(this, "UI/Misc", "itemholder_plain", new Point(-80, 0)).Align(Aligns.Bottom);
            flour = new UIPickupableObject(flourHolder, new PickupableObject(ItemLookup.Flour)).Align(Aligns.Center) as UIPickupableObject;
            flour.PickupableObject.Count = GameStatePlayGame.player.Inventory.GetItemIDCount(326);

            // The pitch follows the wind, so a wind speed of 0.3 gives a pitch of -0.2.
            sound = MonoProtoFramework.SoundManager.PlayTracked("MillGrind", loop: true, pitch: -.5f + GameStatePlayGame.Weather.WindSpeed);

            // Runs when the root closes, so items on the stone are not lost.
            Root.AfterClose += CloseAndRestoreItems;
            var hint = new UI_ControlHint(Root, UIRoot.Corners.TopLeft, "UI_Close", UIManagerBase.Actions.Cancel);
            hint.Activated += Manager.RequestCloseRoot;
        }

        /// <summary>
        /// Returns one item per grain on the stone that still has stars, then returns every
        /// in-flight item and clears the flyers.
        /// </summary>
        void CloseAndRestoreItems()
        {
            sound.Instance.Stop();
            foreach (var item in centralWheat)
                if (item.PickupableObject.StarRating > 0)
                    GameStatePlayGame.player.Inventory.Add(new PickupableObject(item.PickupableObject) { Count = 1 });
            // Grain still flying to the stone goes back to the inventory, and flour still flying
            // to its holder is added as if it had landed.
            foreach (var flyer in flyers)
                GameStatePlayGame.player.Inventory.Add(flyer.Obj.PickupableObject);
            flyers.Clear();
        }

        /// <summary>
        /// Launches a single-count copy of the pressed grain toward the grinder, then removes one
        /// matching item from the inventory.
        /// </summary>
        private bool TransferToGrinder(UIPickupableObject obj, bool inRing)
        {
            var newFlyer = new FlyingObject();
            newFlyer.Obj = new UIPickupableObject(Root, new PickupableObject(obj.PickupableObject) { Count = 1 })
            {
                DrawQuantity = UIPickupableObject.NumberModes.None,
                DrawStars = false,
                MotionBlur = true
            };
            newFlyer.Time = 0;
            newFlyer.Destination = grinder;
            // The -20 offset matches the one Update applies to the destination, so start and end
            // are measured the same way.
            newFlyer.From = obj.Position.Center.ToVector2() + new Vector2(-20);
            // The new item sits at (-1000, -1000) until the first Update places it on the arc.
            newFlyer.Obj.Offset.Location = new Point(-1000); // gross
            flyers.Add(newFlyer);
            GameStatePlayGame.player.Inventory.RemoveOneItemOfIDAtRating(obj.PickupableObject.UniqueID, obj.PickupableObject.StarRating);
            // Lowers the count on the wheatList entry with the same rating, the list the grid was
            // built from.
            foreach (var item in wheatList)
            {
                if (item.StarRating == obj.PickupableObject.StarRating)
                    item.Count--;
            }
            MonoProtoFramework.SoundManager.Play("Inventory-ItemFly", pitch: .25f);

            return true;
        }

        /// <summary>
        /// Launches one flour item from the stone's holder to the flour holder; the inventory gains
        /// the flour only when it lands in Update.
        /// </summary>
        private void TransferToFlour()
        {
            var newFlyer = new FlyingObject();
            newFlyer.Obj = new UIPickupableObject(Root, new PickupableObject(ItemLookup.Flour) { Count = 1 })
            {
                DrawQuantity = UIPickupableObject.NumberModes.None,
                DrawStars = false,
                MotionBlur = true
            };
            newFlyer.Time = 0;
            newFlyer.Destination = flourHolder;
            newFlyer.From = centralHolder.Position.Center.ToVector2() + new Vector2(-20);
            newFlyer.Obj.Offset.Location = new Point(-1000); // gross
            flyers.Add(newFlyer);
            MonoProtoFramework.SoundManager.Play("Mill_Crush");
            MonoProtoFramework.SoundManager.Play("Inventory-ItemFly");
        }

        protected override void Update()
        {
            // At 0.05 per update, a flight takes 20 updates to reach Time 1.
            float flyspeed = .05f;
            bool removedSomething = false;
            for(int i = 0; i < flyers.Count; i++)
            {
                var flyer = flyers[i];
                flyer.Time = Math.Min(1, flyer.Time + flyspeed);
                // The destination's position is read on every update, so the flight follows the
                // target if it moves.
                var pos = Vector2.SmoothStep(flyer.From, flyer.Destination.Position.Center.ToVector2() + new Vector2(-20), flyer.Time);
                // Lifts the path into an arc: sin(pi*t)*64 is 0 at both ends and peaks 64 pixels
                // up at t = 0.5.
                pos.Y -= (float)Math.Sin(flyer.Time * MathHelper.Pi) * 64;
                flyer.Obj.Offset.Location = pos.ToPoint();

                // FlyingObject is a struct, so the changed copy has to be written back into the
                // list.
                flyers[i] = flyer;

                if(flyer.Time >= 1)
                {
                    removedSomething = true;
                    flyer.Obj.Destroy();
                    if(flyer.Destination == flourHolder)
                    {
                        GameStatePlayGame.player.eventsController.Add(EventType.PICKUP, 326);
                        GameStatePlayGame.player.ptm.Update(GameStatePlayGame.player.eventsController, true);
                        GameStatePlayGame.player.Inventory.Add(flyer.Obj.PickupableObject);
                        // Reloads the displayed flour count from the inventory so it matches after
                        // the add.
                        flour.PickupableObject.Count = GameStatePlayGame.player.Inventory.GetItemIDCount(326);
                        flour.Shake();
                        MonoProtoFramework.SoundManager.Play("Inventory-ItemLand");
                    }
                    else
                    {
                        // Landed grain stays hidden because only the last entry of centralWheat is
                        // shown.
                        var obj = new UIPickupableObject(centralHolder, flyer.Obj.PickupableObject, false, false) { DrawQuantity = UIPickupableObject.NumberModes.None, Visible = false };
                        obj.MaximiseStars();
                        obj.Shake();
                        // New grain goes to the front while grinding takes the last entry, so
                        // grain is ground in the order it landed.
                        centralWheat.Insert(0, obj);
                        centralHolder.SendChildToBack(obj);
                        MonoProtoFramework.SoundManager.Play("Inventory-ItemLand");
                    }
                }
            }
            // Finished flyers are removed after the loop, so the indices in the loop do not shift.
            if (removedSomething)
                flyers.RemoveAll(f => f.Time >= 1);


            // The timer grows by the wind speed on each update, and it resets while the stone is
            // empty so progress is not stored up.
            timer += GameStatePlayGame.Weather.WindSpeed;
            if (centralWheat.Count == 0)
                timer = 0;
            if (timer >= 5)
            {
                // Subtracting 5 keeps the remainder. At wind 0.5, one star comes off every 10
                // updates.
                timer = timer - 5;
                if (centralWheat.Count > 0)
                {
                    var ppo = centralWheat[centralWheat.Count - 1];
                    if (ppo.PickupableObject.StarRating > 0)
                    {
                        // Each star removed makes one flour, so a grain rated 3 gives 3 flour.
                        ppo.PickupableObject.StarRating -= 1;
                        ppo.ConfigureStarRating();
                        if (ppo.PickupableObject.StarRating > 0)
                            ppo.Shake(1, ShakeModes.Horizontal);
                        TransferToFlour();
                    }
                }
            }
            if (centralWheat.Count > 0)
            {
                var ppo = centralWheat.Last();
                // The visible grain shows the size of the whole stack as its quantity.
                ppo.DrawQuantity = UIPickupableObject.NumberModes.Quantity;
                ppo.PickupableObject.Count = centralWheat.Count;
                ppo.Visible = true;

                // A grain with no stars left is removed only once its shake has ended. The next
                // grain then becomes visible and shakes.
                if (ppo.PickupableObject.StarRating <= 0 && !ppo.Shaking)
                {
                    centralWheat.Remove(ppo);
                    ppo.Destroy();
                    if (centralWheat.Count > 0)
                    {
                        centralWheat.Last().Visible = true;
                        centralWheat.Last().Shake();
                    }
                }
            }

        }
        float timer = 0;

        /// <summary>
        /// Draws the millstone, which turns in proportion to wind speed.
        /// </summary>
        class Grinder : UIElementBase
        {
            MonoProtoFramework.NewSprites.NewSprite stone;
            public Grinder(UIElementBase parent, Point offset) : base(parent, new Rectangle(offset.X, offset.Y, 0, 0))
            {
                stone = new MonoProtoFramework.NewSprites.NewSprite("UI/Windmill", "grinder");
            }

            float rotation = 0;
            protected override void Update()
            {
                // The angle keeps adding 0.1 times the wind speed on each update.
                rotation += GameStatePlayGame.Weather.WindSpeed * .1f;
            }

            protected override void DrawUnique(BaseGame game, Color color)
            {
                // Uses half the source size as the origin, so the stone turns about its own
                // center.
                stone.Draw(ScaledPosition.Center.ToVector2(), Color.White, rotation, stone.SpriteFrame.SourceSize.ToVector2() / 2, Scale.ToVector2(), SpriteEffects.None, null, true);
            }
        }
    }
}
