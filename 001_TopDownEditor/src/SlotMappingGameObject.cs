/*
 * Maps an inventory slot to a game object and picks its ability type from its name: only the
 * exact, case-sensitive name "Rainstick" becomes a Tool, and every other name becomes a
 * CombatGameObject. Releasing a charge asks the shared weather object of the play state for
 * rain-stick rain. The right trigger label reads "Trigger Rain" until that weather reports rain
 * from the stick on the current day. Drawing and per-update work do nothing.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    //---------------------------------------------------------
    public class SlotMappingGameObject : SlotMappingBase
    {
        public SlotMappingGameObject()
        {
            // Both constructors end in Init, so the type is set the same way however the mapping
            // is built.
            Init();
        }
        //---------------------------
        public SlotMappingGameObject(string name, int inSprite) : base(name, inSprite)
        {            
            // Init runs after the base constructor, so the type set here replaces any type the
            // base assigned.
            Init();
        }
        //---------------------------
        private void Init()
        {
            if( Name == "Rainstick" )
            {
                type = AbilityType.Tool;
            }
            else
            {
                type = AbilityType.CombatGameObject;
            }
        }

        //---------------------------------------------------------
        #region Interface Functions
        //---------------------------
        public override void Draw(BaseGame game, PlayerEntity parent)
        {
        }
        //---------------------------
        protected override void ReactToChargeRelease(PlayerEntity parent)
        {
            GameStatePlayGame.weather.RainStickRain();
        }
        //---------------------------
        protected override void SpecificUpdate(PlayerEntity parent)
        {
        }
        //---------------------------
        internal override string GetRightBumperAction()
        {
            return "";
        }
        //---------------------------
        internal override string GetRightTriggerAction()
        {
            // An empty label hides the trigger action once the stick has already rained that day.
            if (GameStatePlayGame.weather.RainStickRainedOnDay)
            {
                return "";
            }
            return "Trigger Rain";
        }
        //---------------------------
        #endregion
        //---------------------------
    }
}
