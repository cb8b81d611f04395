/*
 * Lets a UI element supply a help bubble: whether it has one, plus its key, name, description and
 * screen rectangle.
 */
using Microsoft.Xna.Framework;
using TopDownEditor.NewUI.Elements;

namespace TopDownEditor.NewUI.Screens
{
    interface IBubbleHelp
    {
        bool HasBubbleHelp();
        string GetBubbleKey();
        string GetBubbleName();
        string GetBubbleDescription();
        Rectangle GetBubbleLocation();
    }
}
