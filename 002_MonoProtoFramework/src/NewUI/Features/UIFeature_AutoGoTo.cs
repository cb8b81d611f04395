using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// Eases an element's offset towards TargetOffset, covering speed (0 to 1) of the remaining
    /// distance each frame; OnArriveAtTarget runs once when it gets there.
    /// </summary>
    public class UIFeature_AutoGoTo : UIFeatureBase
    {
        public Vector2 TargetOffset;
        public float Speed;
        public Action OnArriveAtTarget;

        Vector2 current;
        Point lastSet;
        bool arrived = true;

        public UIFeature_AutoGoTo(UIElementBase element, float speed = 0.2f) : base(element)
        {
            Speed = speed;
            current = element.Offset.Location.ToVector2();
            lastSet = element.Offset.Location;
            TargetOffset = current;
        }

        /// <summary>Distance in UI pixels from the element's offset to the target.</summary>
        public float DistanceFromTarget { get { return Vector2.Distance(Element.Offset.Location.ToVector2(), TargetOffset); } }

        protected override void EnabledUpdate(bool awaitClose)
        {
            // Someone else moved the element: carry on from there.
            if (Element.Offset.Location != lastSet) current = Element.Offset.Location.ToVector2();

            if (Vector2.Distance(current, TargetOffset) < 0.5f)
            {
                current = TargetOffset;
                if (!arrived)
                {
                    arrived = true;
                    OnArriveAtTarget?.Invoke();
                }
            }
            else
            {
                arrived = false;
                current = Vector2.Lerp(current, TargetOffset, MathHelper.Clamp(Speed, 0.01f, 1f));
            }
            Element.Offset.Location = new Point((int)Math.Round(current.X), (int)Math.Round(current.Y));
            lastSet = Element.Offset.Location;
        }
    }
}
