/*
 * Opens a pop-up in a new UI root that lets the player pick a year shift from -5 to +5, then
 * passes the chosen shift to a callback. List indexes start at 0, so index 5 is the "0" entry and
 * Set subtracts 5: index 8, "+3", gives 3.
 */
using Microsoft.Xna.Framework;
using MonoProtoFramework.NewUI;
using System;
using System.Collections.Generic;
using TopDownEditor.NewUI.Overlays;

namespace TopDownEditor.NewUI.Screens
{
    class DancersTime : UIElementBase
    {
        PopUpBoxPrefab box;
        Action<int> action;
        UISideList list;

        new public static void Open(Action<int> action)
        {
            var root = UIManagerBase.Instance.AddNewRoot();
            new DancersTime(root, action);
        }

        DancersTime(UIElementBase parent, Action<int> action) : base(parent)
        {
            this.action = action;

            var content = new UIEmpty(null, new Rectangle(0, 0, 156, 42));
            var text = new UILabel(content, TextManager.Get("UI_MusicBox_SetYears")).AlignTopCenter();
            list = new UISideList(content, null, new List<string>() { "-5", "-4", "-3", "-2", "-1", "0", "+1", "+2", "+3", "+4", "+5"}, new Point(0, 24), 80, 5, ChangeTime).Align(Aligns.TopCenter) as UISideList;
            box = new PopUpBoxPrefab(Root, content, "UI_Accept", () => Set(list), "UI_Cancel", Manager.RequestCloseRoot);
            // Applies the hint state for the list's starting value once box exists.
            ChangeTime(list.Value);
        }

        private void ChangeTime(int id)
        {
            // The first control hint is disabled on index 5, the zero shift, so accepting is only
            // possible with a non-zero value.
            box.ControlHints[0].Disabled = id == 5 ? DisabledValues.Disabled : DisabledValues.Active;
        }

        void Set(UISideList list)
        {
            action.Invoke(list.Value - 5);
            Manager.RequestCloseRoot();
        }
    }
}
