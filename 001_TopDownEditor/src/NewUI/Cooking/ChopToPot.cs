/*
 * Sets up a chopping stage: a base sprite, an optional sand timer, a pot at a fixed offset, a
 * shelf holding the given ingredients, and a chopping board that feeds that pot. The board is
 * created so the stage is reported clear once the shelf is empty.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Cooking
{
    internal class ChopToPot : UIElementBase
    {
        public SimplePot SimplePot { get; private set; }
        private SandTimer timer;
        IngredientsShelf shelf;

        public ChopToPot(UIElementBase parent, List<PickupableObject> ingredients, SimplePot.Types simplePotType, bool withTimer = false) : base(parent, false)
        {
            var scene = SandTimer.CreateShelf(this);
            CookingManager.AddBaseSprite(this);
            if (withTimer)
                timer = new SandTimer(scene, 0, 1, 5);
            SimplePot = new SimplePot(this, new Point(192, -72), simplePotType);
            var shelf = new IngredientsShelf(this, ingredients);
            // The final true makes the board report completion once the shelf empties.
            cookingChoppingBoard = new ChoppingBoard(this, SimplePot, shelf, true);
            // Setup runs last because the board takes the shelf in its constructor while the shelf
            // needs the board, so the two can only be linked once both exist.
            shelf.Setup(null, SimplePot, cookingChoppingBoard, null);
        }

        ChoppingBoard cookingChoppingBoard;

        public enum PotTypes
        {
            Jam,
            Stew,
            Bread,
            Pie,
            Soup,
        }
    }
}
