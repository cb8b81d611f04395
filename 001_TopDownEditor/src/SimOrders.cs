using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using System;
using System.Collections.Generic;

namespace TopDownEditor
{
    /// <summary>
    /// A stack of behaviour orders for one sim. Index 0 is the running order and is never removed
    /// by PushToTop; the list starts with an Idle order and is empty only after a remove or a
    /// clear.
    /// </summary>
    public class SimOrders
    {
        ScriptSimBase associatedSim;
        internal List<SimOrder> orders = new List<SimOrder>();

        /// <summary>
        /// The x and y arguments are not used. Every sim starts with a single Idle order.
        /// </summary>
        public SimOrders(int x, int y, ScriptSimBase sim)
        {
            associatedSim = sim;
            orders.Add(new SimOrder_Idle());

            foreach (SimOrder order in orders)
            {
                order.Init(sim, null);
            }
        }

        /// <summary>
        /// Only the top order runs, and orders further down are paused. A top order that cancels
        /// on a failed route is cancelled instead of updated.
        /// </summary>
        internal void Update()
        {
            SimOrder top = GetTop();
            if (top == null)
                return;

            if (top.CancelOnRouteFailed && associatedSim.moveComp.FailedRoute)
                top.Cancel();
            else
                top.Update();
        }

        /// <summary>
        /// Removes only the first order of type T, without calling Cleanup, so any resources it
        /// holds, such as a claimed follow spot or flower, stay claimed.
        /// </summary>
        internal void Remove<T>()
        {
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is T)
                {
                    orders.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Removes and cleans up this very order, wherever it is on the stack.
        /// </summary>
        internal void RemoveAndCleanup<T>(T order) where T : SimOrder
        {
            if (orders.Remove(order))
            {
                order.Cleanup();
            }
        }

        internal void RemoveAndCleanup<T>()
        {
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is T)
                {
                    orders[i].Cleanup();
                    orders.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves an order of type T to the top, creating it if needed. The order being displaced is
        /// always cleaned up but kept in the list. If T is already on top, nothing happens and
        /// inObject is ignored.
        /// </summary>
        internal void PushToTop<T>(object inObject = null) where T : SimOrder, new()
        {
            int existingOrder = -1;
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is T)
                {
                    existingOrder = i;
                    break;
                }
            }

            if (existingOrder != 0)
            {
                if (existingOrder != -1)
                {
                    orders[0].Cleanup();

                    // An existing order is reused as it is and is not initialised again, so
                    // inObject only affects a newly created order.
                    SimOrder tempOrder = orders[existingOrder];
                    orders.RemoveAt(existingOrder);
                    orders.Insert(0, tempOrder);
                }
                else
                {
                    GetTop()?.Cleanup();
                    orders.Insert(0, new T());
                    orders[0].Init(associatedSim, inObject);
                }
            }
        }

        /// <summary>
        /// Puts order on top and initialises it. As in PushToTop, the displaced order is cleaned
        /// up but kept below it.
        /// </summary>
        internal void PushTopOrder(SimOrder order)
        {
            GetTop()?.Cleanup();
            orders.Insert(0, order);
            order.Init(associatedSim, null);
        }

        /// <summary>
        /// Replaces the running order with order; the old top is cleaned up and dropped, and the
        /// orders below it stay.
        /// </summary>
        internal void SetTopOrder(SimOrder order)
        {
            if (orders.Count > 0)
            {
                orders[0].Cleanup();
                orders.RemoveAt(0);
            }
            orders.Insert(0, order);
            order.Init(associatedSim, null);
        }

        /// <summary>
        /// Cleans up and drops every order, leaving the stack empty.
        /// </summary>
        internal void ClearAndCleanup()
        {
            foreach (SimOrder order in orders)
            {
                order.Cleanup();
            }
            orders.Clear();
        }

        internal void ClearAndAddOrder(SimOrder order)
        {
            ClearAndCleanup();
            orders.Add(order);
            order.Init(associatedSim, null);
        }

        internal void ClearAndAddOrder<T>() where T : SimOrder, new()
        {
            ClearAndAddOrder(new T());
        }

        /// <summary>
        /// The running order, or null when the stack is empty.
        /// </summary>
        internal SimOrder GetTop()
        {
            return orders.Count > 0 ? orders[0] : null;
        }

        internal bool TryGetTop<T>(out T order) where T : SimOrder
        {
            order = GetTop() as T;
            return order != null;
        }

        internal int GetOrderCount()
        {
            return orders.Count;
        }

        internal bool IsTopOrder(SimActivity activity)
        {
            return orders.Count > 0 && orders[0].GetActivity() == activity;
        }

        /// <summary>
        /// An empty stack can always be given a new order.
        /// </summary>
        internal bool CanInterruptTop()
        {
            return orders.Count == 0 || orders[0].CanInterrupt;
        }

        /// <summary>
        /// The level the running order takes place on; with no order, the sim's own level.
        /// </summary>
        internal int GetLevelAssociatedWithOrder()
        {
            return orders.Count > 0 ? orders[0].GetLevelForOrder() : associatedSim.AssociatedLevel;
        }

        internal string GetTopOrderInfo()
        {
            return orders.Count > 0 ? orders[0].ToString() : "No orders";
        }

        internal void Draw(BaseGame game, ScriptSimBase sim)
        {
            GetTop()?.Draw(game);
        }

        public string GetTopOrder()
        {
            return GetTopOrderInfo();
        }

        internal void DrawDebug(BaseGame game, ScriptSimBase sim)
        {
            game.DrawString(GetTopOrderInfo(), new Vector2(sim.moveComp.Location.X, sim.moveComp.Location.Y + sim.moveComp.Location.Height), Color.White);
            game.DrawString(orders.Count + " Orders", new Vector2(sim.moveComp.Location.X, sim.moveComp.Location.Y + sim.moveComp.Location.Height + 15), Color.White);
            game.DrawString("Script:" + sim.Script, new Vector2(sim.moveComp.Location.X, sim.moveComp.Location.Y + sim.moveComp.Location.Height + 28), Color.White);
            game.DrawString("Speed:" + sim.moveComp.NormalSpeed.ToString(), new Vector2(sim.moveComp.Location.X, sim.moveComp.Location.Y + sim.moveComp.Location.Height + 45), Color.White);
            GetTop()?.DrawDebug(game);
        }

        internal T Get<T>() where T : SimOrder
        {
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is T)
                {
                    return orders[i] as T;
                }
            }

            return null;
        }

        /// <summary>
        /// A newly created order is added at the bottom, so it does not run until something pushes
        /// it to the top.
        /// </summary>
        internal T GetOrAdd<T>(object inObject = null) where T : SimOrder, new()
        {
            for (int i = 0; i < orders.Count; i++)
            {
                if (orders[i] is T)
                {
                    return orders[i] as T;
                }
            }

            orders.Add(new T());
            orders[orders.Count - 1].Init(associatedSim, inObject);

            return orders[orders.Count - 1] as T;
        }

        internal bool IsTop<T>() where T : SimOrder
        {
            return (GetTop() is T);
        }

        /// <summary>
        /// Stacks one 25-pixel row per order from the top right and returns the bottom Y so callers
        /// can draw below it.
        /// </summary>
        internal int DrawDetailedDebug(BaseGame game)
        {
            Rectangle drawRect = new Rectangle(BaseGame.GameWindowWidth - 180, 40, 150, 20);
            for (int c = 0; c < orders.Count; c++)
            {
                game.DrawColoredRectangle(drawRect, Color.White * 0.5f);

                game.DrawSmallString(orders[c].ToString(), new Vector2(drawRect.X + 5, drawRect.Y), Color.Black);

                drawRect.Y += drawRect.Height + 5;
            }

            return drawRect.Bottom;
        }

        internal void HandleLevelChange()
        {
            GetTop()?.HandleLevelChange();
        }
    }

    public abstract class SimOrder
    {
        protected ScriptSimBase sim;
        /// <summary>The order's steps, for orders that run as a sequence of states.</summary>
        public MonoProtoFramework.Entity.SimpleStateMachine StateMachine;
        private Dictionary<string, string> cachedLines;
        private string cachedGroup = "";

        /// <summary>
        /// The tag last asked of GetCachedLine; setting it to "" forgets the cached lines, so new
        /// ones are picked.
        /// </summary>
        protected string CachedGroup
        {
            get { return cachedGroup; }
            set { cachedGroup = value; if (string.IsNullOrEmpty(value)) cachedLines?.Clear(); }
        }

        /// <summary>
        /// The text for tag, picked once per order, so the sim repeats the same line.
        /// </summary>
        protected string GetCachedLine(string tag)
        {
            if (cachedLines == null)
                cachedLines = new Dictionary<string, string>();
            string line;
            cachedGroup = tag;
            if (!cachedLines.TryGetValue(tag, out line))
            {
                line = TextManager.GiveMeText(tag);
                cachedLines[tag] = line;
            }
            return line;
        }

        /// <summary>False keeps the routine from replacing this order while it is on top.</summary>
        public bool CanInterrupt = true;
        /// <summary>When set, a failed route cancels the order (see SimOrders.Update).</summary>
        internal bool CancelOnRouteFailed;
        /// <summary>A marker this order holds; Cleanup frees it.</summary>
        protected ScriptObject_LevelMarker occupiedMarker;

        public abstract void Update();

        public virtual void Init(ScriptSimBase sim, object inObject)
        {
            this.sim = sim;
        }

        /// <summary>
        /// Frees the held marker, then runs the order's own cleanup.
        /// </summary>
        public virtual void Cleanup()
        {
            if (occupiedMarker != null)
            {
                occupiedMarker.Occupy(null);
                occupiedMarker = null;
            }
            InternalCleanup();
        }

        protected virtual void InternalCleanup()
        {
        }

        /// <summary>
        /// Ends the order: it is taken off the sim's stack and cleaned up.
        /// </summary>
        internal virtual void Cancel()
        {
            sim.BrainOrders.RemoveAndCleanup(this);
        }

        /// <summary>
        /// Ends this order and puts order back on top. An order still on the stack is moved up as
        /// it is; one that is not is initialised again.
        /// </summary>
        internal void CancelAndInsertOrder(SimOrder order)
        {
            sim.BrainOrders.RemoveAndCleanup(this);
            if (order == null)
                return;

            if (!sim.BrainOrders.orders.Remove(order))
                order.Init(sim, null);
            sim.BrainOrders.orders.Insert(0, order);
        }

        protected void OccupyMarker()
        {
            occupiedMarker?.Occupy(sim);
        }

        protected void ResetStopByPlayerTarget()
        {
            sim.SetStopByPlayerTarget(true);
        }

        public virtual SimActivity GetActivity()
        {
            return SimActivity.NONE;
        }

        public virtual SimActivity GetActivityToTalkAbout()
        {
            return GetActivity();
        }

        /// <summary>
        /// The level the order takes place on; by default the sim's own level.
        /// </summary>
        internal virtual int GetLevelForOrder()
        {
            return sim.AssociatedLevel;
        }

        /// <summary>
        /// The order's name with its current state, for orders run by a StateMachine.
        /// </summary>
        protected string StateBasedToString()
        {
            return GetType().Name + " " + (StateMachine?.CurrentState?.ToString() ?? "no state");
        }

        /// <summary>Runs while the sim is moving; by default the order waits for it to arrive.</summary>
        internal virtual void UpdateWhileMoving()
        {
        }

        internal virtual void AdjustToLevelLoad()
        {
        }

        /// <summary>Hourly step for a sim that is off the current level.</summary>
        internal virtual void HandleNewHourOutOfLevelOrder()
        {
        }

        /// <summary>The family order reward, given every 3 hours; none by default.</summary>
        internal virtual void FamilyOrderCompleteAwards()
        {
        }

        public virtual bool PetAICanInterrupt()
        {
            return false;
        }

        internal virtual bool HasDialogue()
        {
            return false;
        }

        internal virtual string GetDialogue()
        {
            return null;
        }

        internal virtual void DrawShopDebug(BaseGame game)
        {
        }

        internal virtual void Draw(BaseGame game)
        {

        }

        internal virtual void DrawDebug(BaseGame game)
        {

        }

        internal virtual void HandleLevelChange()
        {
            
        }
    }

    public class SimOrder_Idle : SimOrder
    {
        public override void Update()
        {
        }

        public override string ToString()
        {
            return "Idle";
        }
    }

    /// <summary>
    /// Wanders in steps of about 20 pixels until the player is seen within 800. After that, it
    /// picks random points within 100 pixels of the player.
    /// </summary>
    public class SimOrder_FollowPlayerAndRandomWander : SimOrder
    {
        bool spottedPlayer;
        Point currentDestination;

        public SimOrder_FollowPlayerAndRandomWander()
        {
        }


        public SimOrder_FollowPlayerAndRandomWander(Point startpoint)
        {
            this.currentDestination = startpoint;
        }

        public override string ToString()
        {
            return "Follow and random wander";
        }

        public override void Update()
        {
            if (!spottedPlayer && sim.IsPlayerVisible(800))
            {
                spottedPlayer = true;
                currentDestination = GameStatePlayGame.player.MovementComp.Centre.ToPoint();
            }

            // A new target is chosen only once the collision position exactly equals the
            // destination. A blocked sim keeps trying for the same point.
            if (sim.moveComp.Collision.X != currentDestination.X || sim.moveComp.Collision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y);
            }
            else
            {
                if (spottedPlayer)
                {
                    currentDestination.X = (int)GameStatePlayGame.player.MovementComp.Centre.X + BaseGame.randgenerator.Next(-100, 100);
                    currentDestination.Y = (int)GameStatePlayGame.player.MovementComp.Centre.Y + BaseGame.randgenerator.Next(-100, 100);
                }
                else
                {
                    currentDestination.X += BaseGame.randgenerator.Next(-20, 20);
                    currentDestination.Y += BaseGame.randgenerator.Next(-20, 20);
                }

                // Targets are clamped at zero on each axis, but there is no upper bound against
                // the map size.
                if (currentDestination.X < 0)
                    currentDestination.X = 0;

                if (currentDestination.Y < 0)
                    currentDestination.Y = 0;
            }
        }
    }

    /// <summary>
    /// Claims a free flower that still has nectar, walks to it, and takes from it every 100 to 149
    /// ticks until it has gathered 5 to 9 more than when it started, then moves to another flower.
    /// </summary>
    public class SimOrder_GatherHoney : SimOrder
    {
        ScriptableGameObject headingToThis;
        int PlantLimit;
        int TimeOnPlant = 100;

        public SimOrder_GatherHoney()
        {

        }

        public override void Cleanup()
        {
            // Cleanup releases the flower only if this sim holds it, so another sim's claim is
            // never cleared.
            PlantLimit = 0;

            if (headingToThis != null)
            {
                if (headingToThis.flowerComp.Occupied == sim)
                {
                    headingToThis.flowerComp.Occupied = null;
                }
            }

            headingToThis = null;
        }

        public override string ToString()
        {
            return "Gather honey";
        }

        public override void Update()
        {
            if (headingToThis != null && sim.Gathered < PlantLimit)
            {
                if (headingToThis.flowerComp.Occupied == null || headingToThis.flowerComp.Occupied == sim)
                {
                    if (headingToThis.Location.Intersects(sim.moveComp.Location))
                    {
                        headingToThis.flowerComp.Occupied = sim;

                        // TimeOnPlant is not reset in Cleanup, so a resumed order continues its
                        // previous countdown.
                        if (TimeOnPlant > 0)
                        {
                            TimeOnPlant--;
                        }
                        else
                        {
                            // The amount removed from the flower and the amount credited to the
                            // sim are rolled separately, so they usually differ.
                            headingToThis.flowerComp.CollectLevel -= BaseGame.randgenerator.Next(5, 10);
                            sim.Gathered += BaseGame.randgenerator.Next(5, 10);

                            TimeOnPlant = 100 + BaseGame.randgenerator.Next(50);
                        }
                    }

                    // Returns while heading to or sitting on the claimed flower, so a new flower
                    // is only searched for when the limit is reached or the flower is taken.
                    return;
                }
            }
            
            if (headingToThis != null && headingToThis.flowerComp.Occupied == sim)
            {
                headingToThis.flowerComp.Occupied = null;
            }

            for (int c = 0; c < GameStatePlayGame.destructmgr.Flowers.Count; c++)
            {
                if (GameStatePlayGame.destructmgr.Flowers[c].flowerComp.Occupied == null && 
                    GameStatePlayGame.destructmgr.Flowers[c].flowerComp.CollectLevel > 0 &&
                    GameStatePlayGame.destructmgr.Flowers[c] != headingToThis)
                {
                    headingToThis = GameStatePlayGame.destructmgr.Flowers[c];
                    headingToThis.flowerComp.Occupied = sim;

                    sim.Move(headingToThis.Location.Center);
                    // The limit is relative to the current total. For example, with Gathered at 30
                    // and a roll of 7, it stops at 37 or above.
                    PlantLimit = sim.Gathered + BaseGame.randgenerator.Next(5, 10);
                    return;
                }
            }
        }
    }

    public class SimOrder_GoToPoint : SimOrder
    {
        public int Distance = 15;

        Point currentDestination;

        public SimOrder_GoToPoint()
        {
        }

        public SimOrder_GoToPoint(Point startpoint)
        {
            SetStartPoint(startpoint);
        }

        public override string ToString()
        {
            return "Go to point";
        }

        public void SetStartPoint(Point startpoint)
        {
            this.currentDestination = startpoint;
        }

        public override void Update()
        {
            // The sim keeps moving until it matches the destination on both axes. Distance is not
            // used.
            if (sim.moveComp.Collision.X != currentDestination.X || sim.moveComp.Collision.Y != currentDestination.Y)
            {
                sim.Move(currentDestination.X, currentDestination.Y);
            }
        }
    }

    public class SimOrder_RandomWander : SimOrder
    {
        public int Distance = 15;

        Point startWander;

        public SimOrder_RandomWander()
        {
        }

        public SimOrder_RandomWander(Point startpoint)
        {
            SetStartPoint(startpoint);
        }

        public override string ToString()
        {
            return "Random wander";
        }

        internal override void DrawDebug(BaseGame game)
        {
            game.DrawColoredRectangle(new Rectangle(startWander, new Point(4, 4)), Color.Plum);
            game.DrawLine(Color.White, sim.moveComp.Centre, startWander.ToVector2(), 2);
        }

        public void SetStartPoint(Point startpoint)
        {
            startWander = startpoint;
        }

        public override void Update()
        {
            // The sim stops once it matches either axis, then nudges the target by up to Distance
            // minus 1 on each axis.
            if (sim.moveComp.Collision.X != startWander.X && sim.moveComp.Collision.Y != startWander.Y)
            {
                sim.Move(startWander.X, startWander.Y);
            }
            else
            {
                startWander.X += BaseGame.randgenerator.Next(-Distance, Distance);
                startWander.Y += BaseGame.randgenerator.Next(-Distance, Distance);

                if (startWander.X < 0)
                    startWander.X = 0;

                if (startWander.Y < 0)
                    startWander.Y = 0;
            }
        }
    }

    public class SimOrder_MoveToPlayer : SimOrder
    {
        public override void Update()
        {
            if (sim.IsPlayerVisible(300))
            {
                sim.Move((int)GameStatePlayGame.player.MovementComp.Centre.X - 50, (int)GameStatePlayGame.player.MovementComp.Centre.Y - 50);
            }
        }

        public override string ToString()
        {
            return "Move to player";
        }
    }

    /// <summary>
    /// Holds a follow spot offset from the player and speeds up with distance. The boost is 3
    /// beyond 500, 1 between 350 and 500, and 0 when closer.
    /// </summary>
    public class SimOrder_FollowPlayer : SimOrder
    {
        Point followSpot = new Point(-50, -50);

        public override void Init(ScriptSimBase sim, object inObject = null)
        {
            base.Init(sim, inObject);

            // The spot is claimed in Init and released in Cleanup, so PushToTop must clean up the
            // displaced order or spots leak.
            followSpot = GameStatePlayGame.player.AssignFollowSpot(sim);
        }

        public override void Cleanup()
        {
            GameStatePlayGame.player.RemoveFollowSpot(sim);
        }

        public override void Update()
        {
            if (!sim.IsPlayerVisible(500))
            {
                sim.moveComp.SpeedBoost = 3		;
            }
            else if (!sim.IsPlayerVisible(350))
            {
                sim.moveComp.SpeedBoost = 1;
            }
            else
            {
                sim.moveComp.SpeedBoost = 0;
            }

            // If the spot lands inside collision, it is released before a new one is requested, so
            // the same blocked spot can be handed out again.
            if (GameStatePlayGame.currentMap.DoesPositionHaveCollision(GameStatePlayGame.player.MovementComp.Centre.ToPoint() + followSpot, 0))
            {
                GameStatePlayGame.player.RemoveFollowSpot(sim);
                followSpot = GameStatePlayGame.player.AssignFollowSpot(sim);
            }

            sim.Move((int)GameStatePlayGame.player.MovementComp.Centre.X + followSpot.X, (int)GameStatePlayGame.player.MovementComp.Centre.Y + followSpot.Y);
        }

        public override string ToString()
        {
            return "Follow";
        }
    }
}
