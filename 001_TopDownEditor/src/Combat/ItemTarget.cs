/*
 * Places one clickable target over a combat node for throwing the held item. Confirming or
 * left-clicking it closes the target root, throws the item at that node, removes it from the bag
 * and destroys the root beneath.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;
using MonoProtoFramework.NewSprites;
using System.Collections.Generic;
using TopDownEditor.Combat.Items;

namespace TopDownEditor.Combat
{
    class ItemTarget : UIElementBase
    {
        CharacterNode node;
        Input.CombatActions action;

        /// <summary>
        /// The box is the node's position relative to the combat location, halved, then moved
        /// up-left by 40 and 44 for an 80x64 area. A node 200,100 from the combat location gives a
        /// box at 60,6.
        /// </summary>
        public ItemTarget(UIElementBase parent, CharacterNode node) :
            base(parent, new Rectangle(
                (node.BasePosition - Combat.Instance.CombatLocationV).ToPoint() / new Point(2) - new Point(30+10, 40+4),
                new Point(80, 64)), true)
        {
            ShowCursorForMouse = true;
            this.node = node;

            Point offset = Point.Zero;

            AnimateIn(AnimationTypes.Opacity, 2, 1);

            AddFeature(new UIFeature_Pressable(this, action: UIManagerBase.Actions.Confirm,
                mouseClick: UIFeature_Pressable.MouseClicks.LMB, clicked: Choose), true);

            // Top locations map to OppTop, left or middle to OppLeft, and every other location to
            // OppBottom.
            switch (node.Location)
            {
                case CharacterNode.Locations.OpponentTop: case CharacterNode.Locations.ObstacleTop:
                    action = Input.CombatActions.OppTop; break;
                case CharacterNode.Locations.OpponentLeft: case CharacterNode.Locations.ObstacleMiddle:
                    action = Input.CombatActions.OppLeft; break;
                default: action = Input.CombatActions.OppBottom; break;
            }
        }

        protected override void Update()
        {
        }

        void Choose()
        {
            // The close animation is cleared so the root goes without fading, and the throw and
            // the bag removal follow in the same call.
            Root.SetCloseAnimation(AnimationTypes.None, 1, 1);
            Manager.RequestCloseRoot();

            Combat.Instance.Player.ThrowItem(node);
            Combat.Instance.UI.Bag.ConsumeItem(Combat.Instance.Player.HeldItem.PickupableObject);

            Manager.RootBelow.Destroy();
        }

        /// <summary>
        /// Nothing is drawn for the element itself.
        /// </summary>
        protected override void DrawUnique(MonoProtoFramework.BaseGame game, Color color)
        {
            
        }

        
        /// <summary>
        /// Top nodes share the y sprite, left and middle nodes the x sprite, and bottom and player
        /// nodes the a sprite.
        /// </summary>
        static Dictionary<CharacterNode.Locations, string> SpriteNames =
            new Dictionary<CharacterNode.Locations, string>()
            {
                {CharacterNode.Locations.OpponentTop, "itemselect_y"},
                {CharacterNode.Locations.ObstacleTop, "itemselect_y"},
                {CharacterNode.Locations.OpponentLeft, "itemselect_x"},
                {CharacterNode.Locations.ObstacleMiddle, "itemselect_x"},
                {CharacterNode.Locations.OpponentBottom, "itemselect_a"},
                {CharacterNode.Locations.ObstacleBottom, "itemselect_a"},
                {CharacterNode.Locations.PlayerTop, "itemselect_a"},
                {CharacterNode.Locations.PlayerMiddle, "itemselect_a"},
                {CharacterNode.Locations.PlayerBottom, "itemselect_a"},
            };
    }
}
