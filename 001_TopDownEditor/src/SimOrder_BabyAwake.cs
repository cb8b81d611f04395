/*
 * Keeps an awake baby sim in a bed and shows its mood through animation. It claims a sleep point
 * from GameStatePlayGame, either when the level loads or on the first Update that finds one. It
 * then pins the sim over that bed with movement turned off. Each update picks a permanent
 * animation override from the baby's mood. InternalCleanup releases the bed, puts a still-sleeping
 * sim back at the bed's corner, and restores the movement and sleep flags.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;

namespace TopDownEditor
{
    public class SimOrder_BabyAwake : SimOrder
    {
        /// <summary>
        /// The bed this sim occupies. It is null until a sleep point is found and is set back to
        /// null in cleanup, so Update keeps searching while it is null.
        /// </summary>
        InteractableObject sleepPoint;

        public override string ToString()
        {
            return "Baby Awake";
        }

        public override SimActivity GetActivity() { return SimActivity.BABYAWAKE; }

        public override void Init(ScriptSimBase sim, object inObject)
        {
            base.Init(sim, inObject); 
        }

        /// <summary>
        /// Claims the bed as soon as the level loads. If none is found here, Update retries on
        /// every frame.
        /// </summary>
        internal override void AdjustToLevelLoad()
        {
            sleepPoint = GameStatePlayGame.FindSleepPoint(sim);
            if (sleepPoint != null)
            {
                sleepPoint.OccupyItem(sim);
                SetupSleep();
            }
        }

        void SetupSleep()
        {
            // The sleeping animation's size centres the doubled rectangle on the bed. With a bed
            // centre of (100, 80) and a size of (16, 24), the rectangle starts at (84, 56) and is
            // 32 by 48, so its middle lands on (100, 80).
            Point size = sim.AnimComp.GetFirstCharacterInfo().GetSizeForState(AnimationState.SLEEPING_IN_BED_VERT);         
            if (size != Point.Zero)
            {
                // 2x here is based on the special animations being as if rendered in 2x res
                sim.moveComp.SetPosition(new Rectangle(new Point(sleepPoint.Location.Center.X - size.X, sleepPoint.Location.Center.Y - size.Y), size * new Point(2)));
            }
            else
            {
                // Failsafe if cant be found
                sim.moveComp.SetPosition(sleepPoint.Location);
            }                    
            // After the sim is snapped onto the bed, its pending destination and moved-this-frame
            // flag are cleared, and movement is disabled while it lies there.
            sim.ClearDestination();
            sim.moveComp.ClearMovedThisFrame();            
            sim.EnableMove = false;                     
        }

        public override void Update()
        {
            if(sleepPoint == null)
            {
                sleepPoint = GameStatePlayGame.FindSleepPoint(sim);
                if (sleepPoint != null)
                {
                    sleepPoint.OccupyItem(sim);
                    SetupSleep();
                }
            }    

            // Mood is applied only when the save data holds one. Unhappy is checked before happy,
            // and a mood that is neither clears any override set on an earlier frame.
            if (sim.saveData.babyMood != null)
            {
                if (sim.saveData.babyMood.IsUnhappy())
                {
                    sim.AnimComp.SetPermanentOverrideState(AnimationState.LEFT_BARK, true, false, false);
                }
                else if (sim.saveData.babyMood.IsHappy())
                {
                    sim.AnimComp.SetPermanentOverrideState(AnimationState.LEFT_EXCITED, true, false, false);
                }
                else
                {
                    sim.AnimComp.ClearPermanentAnimState();
                }                
            }                     
        }

        protected override void InternalCleanup()
        {      
            if(sleepPoint != null)
            {
                // A sim still marked as sleeping is moved to the bed's top-left corner, at twice
                // its idle size to match the 2x scale used for the bed animation.
                if(sim.Sleeping)
                {
                    Point size = sim.AnimComp.GetFirstCharacterInfo().GetSizeForState(AnimationState.DOWN_IDLE);                  
                    sim.moveComp.SetPosition(new Rectangle(sleepPoint.Location.Location, size * new Point(2)));
                }
                sleepPoint.LeftItem(sim);
                sleepPoint = null;
            }

            // These flags are reset even when no bed was ever claimed.
            sim.EnableMove = true;
            sim.Sleeping = false;
            sim.SleepingInBed = false;
        }
    }
}
