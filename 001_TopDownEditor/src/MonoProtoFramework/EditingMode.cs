/*
 * Lists the editor's editing modes in the MonoProtoFramework namespace; MAX follows the eight
 * modes as their count.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace MonoProtoFramework
{
    public enum EditingMode
    {
        EditTiles,
        RemoveTiles,
        EditCollision,
        RemoveCollision,
        GameObjects,
        AI,
        Notes,
        Preview,
        MAX
    }
}
