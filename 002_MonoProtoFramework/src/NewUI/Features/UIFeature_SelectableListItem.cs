using System;
using Microsoft.Xna.Framework;

namespace MonoProtoFramework.NewUI
{
    /// <summary>
    /// A row of a list that stays chosen once pressed: one chosen row per list (the parent's
    /// children). The chosen row's content slides in a little. Selected runs when it becomes the
    /// chosen one; with refocusOnClose the cursor returns to it when a screen opened above closes.
    /// </summary>
    public class UIFeature_SelectableListItem : UIFeatureBase
    {
        const int SelectedNudge = 4;

        public UIFeature_Pressable Pressable { get; private set; }
        public bool IsSelected { get; private set; }
        /// <summary>Pressing the row chooses it (off: only SetIsSelectedOne does).</summary>
        public bool IsManuallySelectable = true;
        public Action Selected;

        readonly UIElementBase content;
        readonly bool refocusOnClose;
        float nudge;
        bool wasCurrent = true;

        public UIFeature_SelectableListItem(UIElementBase element, UIElementBase content, bool refocusOnClose = false) : base(element)
        {
            this.content = content;
            this.refocusOnClose = refocusOnClose;
            element.Selectable = true;
            Pressable = element.AddFeature(new UIFeature_Pressable(element, Actions.Interact1)) as UIFeature_Pressable;
            Pressable.Clicked += () =>
            {
                if (IsManuallySelectable) SetIsSelectedOne(true, false);
            };
        }

        public void ClearSelectedActions() { Selected = null; }

        /// <summary>Makes this row the chosen one of its list (or clears it); instant skips the slide.</summary>
        public void SetIsSelectedOne(bool selected, bool instant)
        {
            if (selected && Element.Parent != null)
            {
                foreach (UIElementBase sibling in Element.Parent.children)
                {
                    if (sibling == Element) continue;
                    UIFeature_SelectableListItem other = sibling.GetFeature<UIFeature_SelectableListItem>();
                    if (other != null && other.IsSelected) other.SetIsSelectedOne(false, instant);
                }
            }
            bool changed = selected != IsSelected;
            IsSelected = selected;
            if (instant) nudge = selected ? SelectedNudge : 0;
            ApplyNudge();
            if (selected && !instant && Element.Root != null && Element.CanBeSelected) Element.Root.SelectElement(Element);
            if (selected && changed) Selected?.Invoke();
        }

        void ApplyNudge()
        {
            if (content != null) content.Offset.X = content.OriginalOffset.X + (int)Math.Round(nudge);
        }

        protected override void EnabledUpdate(bool awaitClose)
        {
            float target = IsSelected ? SelectedNudge : 0;
            nudge = MathHelper.Lerp(nudge, target, 0.3f);
            if (Math.Abs(nudge - target) < 0.1f) nudge = target;
            ApplyNudge();
            // When a screen opened over this list closes, the cursor goes back to the chosen row.
            bool current = Element.Root != null && Element.Root.IsCurrentRootOrOverlay;
            if (refocusOnClose && current && !wasCurrent && IsSelected && Element.CanBeSelected) Element.Root.SelectElement(Element);
            wasCurrent = current;
        }
    }
}
