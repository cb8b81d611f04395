/*
 * Sends a sim to a reserved tile in a matching region and puts it to sleep, either open-ended or,
 * for a temporary sleep, for a set number of hours. A temporary order subscribes to hour changes
 * and counts down only while its sleep state is current, so time spent travelling does not use up
 * the duration. Cleanup releases the tile and the subscription.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.Entity;
using System;

namespace TopDownEditor
{
    public class SimOrder_PetSleep : SimOrder
    {
        /// <summary>
        /// Static, so every sleep order shares one reservation set; InternalCleanup releases this
        /// sim's tile.
        /// </summary>
        public static ReservedTileManager ReservedTileManager = new ReservedTileManager();

        public string RegionNameContains;
        public int DurationHours;
        public readonly bool IsTemp;

        public Point TargetTile;

        public SimOrder_PetSleep(string regionNameContains, int durationHours = -1)
        {
            RegionNameContains = regionNameContains;
            DurationHours = durationHours;
            // Any positive duration makes the sleep temporary; the default of -1, and 0, set no
            // end.
            IsTemp = DurationHours > 0;
        }

        public override SimActivity GetActivity()
        {
            return (IsTemp ? SimActivity.SLEEP_TEMP : SimActivity.SLEEP);
        }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            CancelOnRouteFailed = true;
            base.Init(sim, inObject);

            Point? homeTile = null;
            Point homePlayerPos;
            // For sims with a non-zero AssociatedLevel, the home position is passed to the tile
            // search as a hint.
            if (sim.AssociatedLevel != 0 && AIUtility.TryGetHomePosition(sim.AssociatedHome, out homePlayerPos))
                homeTile = homePlayerPos;
            if (!ReservedTileManager.TryReserveInLevelRegions(sim, RegionNameContains, out TargetTile, homeTile))
            {
                Cancel();
                return;
            }

            StateMachine = new SimpleStateMachine(true);
            // A random offset from the tile centre varies where sleepers lie within the tile.
            StateMachine.QueueState(new SimOrderState_MoveToDestination(sim, this, TopDownMap.ToWorldPoint(TargetTile, true) + AIUtility.GetRandomOffsetFromTileCenter()));

            StateMachine.QueueState(new SimOrderState_Sleep(sim, this));

            if (!StateMachine.Start())
                Cancel();

            if (IsTemp)
            {
                GlobalMessageService.Subscribe<HourChangedMessage>(this, OnHourChangedMessage);
            }
        }

        protected void OnHourChangedMessage(HourChangedMessage message)
        {
            if (!IsTemp)
                return;

            if (StateMachine.IsCurrentState<SimOrderState_Sleep>())
            {
                // Example: DurationHours 2 reaches 0 after two hour changes spent asleep, and the
                // next Update cancels.
                DurationHours--;
            }
        }

        public override void Update()
        {
            if (IsTemp && DurationHours <= 0)
            {
                Cancel();
                return;
            }
            StateMachine.Update(GameStatePlayGame.GameTime);
        }

        protected override void InternalCleanup()
        {
            ReservedTileManager.UnreserveSim(sim);
            if (IsTemp)
                GlobalMessageService.Unsubscribe<HourChangedMessage>(this);
        }

        public override bool PetAICanInterrupt()
        {
            // Only a temporary sleep whose sim is not yet asleep can be interrupted.
            return IsTemp && !sim.Sleeping;
        }

        internal override int GetLevelForOrder()
        {
            return sim.AssociatedLevel;
        }
    }
}
