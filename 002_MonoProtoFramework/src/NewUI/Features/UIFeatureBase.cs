using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A piece of behaviour added to an element (AddFeature). Each frame, before the element's own
    /// Update, an enabled feature runs EnabledUpdate, and after the element's children are drawn
    /// it may draw.
    /// </summary>
    public abstract class UIFeatureBase : UIDefinitions
    {
        public UIElementBase Element { get; internal set; }
        public bool Enabled = true;

        protected UIFeatureBase(UIElementBase element)
        {
            Element = element;
        }

        public UIFeatureBase Disable()
        {
            Enabled = false;
            return this;
        }

        /// <summary>One frame while enabled; awaitClose is true while the root is closing.</summary>
        protected virtual void EnabledUpdate(bool awaitClose) { }

        /// <summary>One frame while disabled.</summary>
        protected virtual void DisabledUpdate() { }

        internal void Update(bool elementDisabled)
        {
            if (Enabled) EnabledUpdate(Element.Root != null && Element.Root.Closing);
            else DisabledUpdate();
        }

        /// <summary>Draws above the element and its children.</summary>
        protected internal virtual void Draw(BaseGame game, Color color) { }
    }
}
