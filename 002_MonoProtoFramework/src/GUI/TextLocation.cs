/*
 * Nine places for text within an area, three rows by three columns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonoProtoFramework.GUI
{
    public enum TextLocation
    {
        /// <summary>
        /// Members run column by column, top to bottom, so value / 3 gives the column: MiddleRightJ
        /// is 7, and 7 / 3 = 2.
        /// </summary>
        TopLeftJ,
        MiddleLeftJ,
        BottomLeftJ,
        TopMiddle,
        MiddleMiddle,
        BottomMiddle,
        TopRightJ,
        MiddleRightJ,
        BottomRightJ
    }
}
