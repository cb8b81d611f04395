/*
 * Maps an inventory slot to a wearable item that is always given the Container ability type and
 * adds no behaviour of its own. Drawing, charge release and per-update work are left empty. Both
 * right-hand action labels are empty strings, so a wearable offers no bumper or trigger action
 * text.
 */
using MonoProtoFramework;

namespace TopDownEditor
{
    //---------------------------------------------------------
    public class SlotMappingWearable : SlotMappingBase
    {
        public SlotMappingWearable()
        {
            Init();
        }
        //---------------------------
        public SlotMappingWearable(string name, int inSprite) : base(name, inSprite)
        {            
            // Init follows the base constructor, so the Container type assigned there replaces any
            // type the base gave this mapping.
            Init();
        }
        //---------------------------
        private void Init()
        {
            type = AbilityType.Container;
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
            // An empty trigger label matches the empty bumper label, so neither button has an
            // action here.
            return "";
        }
        //---------------------------
        #endregion
        //---------------------------
    }
}
