/*
 * Shows one symptom in a 140×64 dialogue-style speech bubble with a left pointer and centred text.
 * It starts at a given offset, animates in with a float, and then glides each frame toward an
 * ideal offset.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI.Apothecary
{
    class SymptomBubble : UIElementBase
    {
        Vector2 offset;
        Vector2 idealOffset;
        Vector2 velocity;
        UINineSlice nineSlice;

        public SymptomBubble(UIElementBase parent, Point startOffset, Point idealOffset, string symptom) : base(parent, new Rectangle(startOffset, new Point(140, 64)), selectable: false)
        {
            nineSlice = new UINineSlice(
                this,
                UINineSlice.Types.Dialogue_Square,
                UINineSliceBase.Modes.ExtendOnly, 
                scrollBar:ScrollBar.Styles.Inventory).SetPointer(Directions.Left);

            UIElementBase label = new UILabel(
                nineSlice, 
                symptom, 
                new Rectangle(Point.Zero, nineSlice.Offset.Size), 
                UILabel.TextHAlignments.Center, 
                UILabel.TextVAlignments.Center, 
                writeStyle: UILabel.WriteStyles.Instant,
                style: TextStyleEnum.ShadowCenter);
            label.HAlign = HAligns.Center;
            label.VAlign = VAligns.Center;
            AnimateIn(AnimationTypes.Float);
            this.idealOffset = idealOffset.ToVector2();
            // Kept as a Vector2 so fractional movement builds up across frames instead of being
            // lost when rounded to the Point location.
            offset = startOffset.ToVector2();
        }


        protected override void Update()
        {
            // velocity is passed by ref and persists between frames, so the bubble eases toward
            // idealOffset rather than jumping there.
            offset = VectorMath.VelocityMove(offset, idealOffset, ref velocity);
            Offset.Location = offset.ToPoint();

        }
    }
}
