/*
 * Bobs an element up and down each update. Its Y becomes the original Y plus sin(root frames ×
 * frequency) × amount, truncated to an int, which with the defaults gives ±2 px over about 63
 * frames.
 */
using System;
using Microsoft.Xna.Framework;
using MonoProtoFramework;
using MonoProtoFramework.NewUI;

namespace TopDownEditor.NewUI
{
    public class UIFeature_Bob : UIFeatureBase
    {
        float amount, frequency;
        public UIFeature_Bob(UIElementBase element, float amount = 2, float frequency = 0.1f) : base(element)
        {
            this.amount = amount;
            this.frequency = frequency;
        }

        protected override void EnabledUpdate(bool awaitClose)
        {
            Element.Offset.Y = Element.OriginalOffset.Y + (int)(Math.Sin(Element.Root.Frames * frequency) * amount);
        }
    }
}
