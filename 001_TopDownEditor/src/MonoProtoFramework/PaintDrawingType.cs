/*
 * Lists the paint tools, from FreeHand to Select; MAX follows the seven tools as their count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace MonoProtoFramework
{
    public enum PaintDrawingType
    {
        FreeHand,
        Rectangle,
        Brush,
        Fill,
        Stamp,
        RandomStamp,
        Select,
        MAX
    }
}
